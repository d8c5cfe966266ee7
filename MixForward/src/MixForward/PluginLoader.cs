using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using ForwardContracts;

namespace MixForward
{
    /// <summary>
    /// Loads the POS plugins from the DLLs of a folder. A plugin is named by the assembly's
    /// PosPluginType attributes or else by GetPluginType() of each plugin class (internal classes
    /// included); GetPosTranslator creates a new instance on every call.
    /// </summary>
    public class PluginLoader : IModuleLoader<Assembly>
    {
        private const string DLL_MASK = "*.dll";

        private static readonly PluginLoader _instance = new PluginLoader();

        private Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private Dictionary<string, FileInfo> _files = new Dictionary<string, FileInfo>();

        public static PluginLoader Instance
        {
            get { return _instance; }
        }

        public event LoadEnd OnLoadEnd;
        public event LoadError OnLoadError;

        private PluginLoader()
        {
        }

        /// <summary>
        /// Loads every plugin found in folder; a DLL holding none is reported through OnLoadError,
        /// the number of loaded plugins through OnLoadEnd.
        /// </summary>
        public void LoadPlugins(string folder)
        {
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(String.Format("Plugin folder '{0}' not found.", folder));
            }

            int count;
            lock (_types)
            {
                foreach (string dll in GetDlls(folder))
                {
                    bool found = false;
                    try
                    {
                        foreach (KeyValuePair<string, Type> plugin in getPluginTypes(LoadLibrary(dll)))
                        {
                            _types[plugin.Key] = plugin.Value;
                            _files[plugin.Key] = new FileInfo(dll);
                            found = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError("{0}: {1}", dll, ex.Message);
                    }

                    if (!found && OnLoadError != null)
                    {
                        OnLoadError(Path.GetFileName(dll));
                    }
                }
                count = _types.Count;
            }

            if (OnLoadEnd != null)
            {
                OnLoadEnd(count);
            }
        }

        public bool IsLoadedPlugin(string name)
        {
            lock (_types)
            {
                return _types.ContainsKey(name);
            }
        }

        /// <summary>
        /// A new plugin object of the type named name, or null when no such plugin is loaded.
        /// </summary>
        public object GetPosTranslator(string name)
        {
            Type type;
            lock (_types)
            {
                if (!_types.TryGetValue(name, out type))
                {
                    return null;
                }
            }
            return Activator.CreateInstance(type, true);
        }

        public string[] GetLoadedPluginsTypes()
        {
            lock (_types)
            {
                string[] names = new string[_types.Count];
                _types.Keys.CopyTo(names, 0);
                return names;
            }
        }

        /// <summary>
        /// The DLL the plugin came from, or null when the name is unknown.
        /// </summary>
        public FileInfo GetPluginFileInfo(string name)
        {
            FileInfo file;
            lock (_types)
            {
                _files.TryGetValue(name, out file);
            }
            return file;
        }

        #region IModuleLoader Members

        public StringCollection GetDlls(string basePath)
        {
            StringCollection dlls = new StringCollection();
            dlls.AddRange(Directory.GetFiles(basePath, DLL_MASK));
            return dlls;
        }

        public Assembly LoadLibrary(string fullModulePath)
        {
            return Assembly.LoadFrom(fullModulePath);
        }

        #endregion

        private List<KeyValuePair<string, Type>> getPluginTypes(Assembly assembly)
        {
            List<KeyValuePair<string, Type>> plugins = new List<KeyValuePair<string, Type>>();

            foreach (PosPluginTypeAttribute attribute in assembly.GetCustomAttributes(typeof(PosPluginTypeAttribute), false))
            {
                plugins.Add(new KeyValuePair<string, Type>(attribute.Name, attribute.Type));
            }

            if (plugins.Count == 0)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsClass && !type.IsAbstract && typeof(IBasePosPlugin).IsAssignableFrom(type))
                    {
                        IBasePosPlugin plugin = (IBasePosPlugin)Activator.CreateInstance(type, true);
                        plugins.Add(new KeyValuePair<string, Type>(plugin.GetPluginType(), type));
                        // This instance was made only to ask its name.
                        IDisposable disposable = plugin as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return plugins;
        }
    }
}
