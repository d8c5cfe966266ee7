/*
 * Finds the product root lazily by walking up from the executing assembly's file to the first
 * directory that holds product.config. It then makes that root's Modules subfolder visible to the
 * managed assembly resolver and, through the process PATH, to native DLL loading. Root, ConfigFile
 * and Modules all derive from the cached root, so any of them triggers the search on first use.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using DRAREREX.Misc;

namespace DRAREREX.AppSetting
{
	static class IntellectRoot
	{
		private const string MODULES_FOLDER = @"Modules";
		private const string CONFIG_FILE_NAME = @"product.config";

        static public string Root
        {
            get 
            {
                if (string.IsNullOrEmpty(_root))
                {
                    InitRoot();
                }
                return _root;
            }
        }

        static public string ConfigFile
        {
            get { return Path.Combine(Root, CONFIG_FILE_NAME); }
        }
        static public string Modules
        {
            get { return Path.Combine(Root, MODULES_FOLDER); }
        }

        static public void InitRoot()
        {
            if (string.IsNullOrEmpty(_root))
            {
                // The walk starts at the assembly file itself, e.g. D:\app\bin\x.dll, then tries
                // D:\app\bin, D:\app and so on. If nothing matches, the root stays empty, no paths
                // are registered, and the next Root read searches again.
                _root = findConfigDir(Assembly.GetExecutingAssembly().Location);
                if (!string.IsNullOrEmpty(_root))
                {
                    AssemblyResolver.AddAssemblyPath(Modules);
                    addUnmanagedPath(Modules);
                }
            }
        }

        static private string findConfigDir(string startPath)
        {
            if (string.IsNullOrEmpty(startPath))
            {
                return string.Empty;
            }

            if (File.Exists(Path.Combine(startPath, CONFIG_FILE_NAME)))
            {
                return startPath;
            }

            return findConfigDir(Path.GetDirectoryName(startPath));
        }


        static private void addUnmanagedPath(string path)
        {
            string pathes = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            pathes += Path.PathSeparator + path;
            Environment.SetEnvironmentVariable("PATH", pathes);
        }

        static private string _root = string.Empty;
	}
}
