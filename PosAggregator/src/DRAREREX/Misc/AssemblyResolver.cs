/*
 * Lets the runtime find assemblies in extra folders. The first AddAssemblyPath call creates the
 * folder list and subscribes once to AppDomain.AssemblyResolve. When a normal load fails, the
 * handler looks for the requested simple name plus ".dll" in each folder, in the order the folders
 * were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace DRAREREX.Misc
{
	static class AssemblyResolver
	{
        static public void AddAssemblyPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException();
            }
            pathes.Add(path);
        }

		static List<string> _pathes = null;

        static List<string> pathes
        {
            get
            {
                if (_pathes == null)
                {
					_pathes = new List<string>();
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(onAssemblyResolve);
                }
				return _pathes;
            }
        }

        static Assembly onAssemblyResolve(object sender, ResolveEventArgs e)
        {
			var name = new AssemblyName(e.Name);
			string fileName = name.Name + ".dll";
			
			foreach (string path in pathes)
            {
				name.CodeBase = Path.Combine(path, fileName);
				Assembly a = tryResolve(name);
				if (a != null)
				{
					return a;
				}
            }
			return null;
        }

		/// <summary>
		/// A missing file or a load exception yields null plus a trace message instead of an
		/// exception, so the search moves on to the next folder.
		/// </summary>
		static private Assembly tryResolve(AssemblyName name)
		{
            Assembly assembly = null;
            try
            {
                if (File.Exists(name.CodeBase))
                {
					assembly = Assembly.LoadFrom(name.CodeBase);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }

            if (assembly == null)
            {
                Trace.TraceError("Failed to load assembly " + name.FullName);
            }

            return assembly;	
		}
	}
}
