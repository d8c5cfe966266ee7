/*
 * Finds plugin types in DLLs under a folder and creates instances of them. GetPluginInstances
 * calls GetPluginTypes, which loads each file from GetDllFiles with Assembly.LoadFile and keeps
 * the concrete types assignable to T. Each type is then created through its parameterless
 * constructor. A failure at any step goes to error, which notifies OnError and traces it, and the
 * loop moves on, so callers get partial results rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DRAREREX.Misc {
  public class PluginLoader : IErrorReporter {
    private const string DLL_MASK = "*.dll";

    private string _path;
    private bool _recursive;

    public event ContainingEventHandler<Exception> OnError;

    public PluginLoader(string path, bool recursive) {
      _path = path;
      _recursive = recursive;
      SearchMask = DLL_MASK;
    }

    public string SearchMask { get; set; }

    public List<string> GetDllFiles(string fileName) {
      var list = new List<string>();
      try {
        var directory = new DirectoryInfo(_path);
        var searchOption = _recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
        var files = directory.GetFiles(SearchMask, searchOption);
        foreach(var file in files) {
          // A null or empty fileName keeps every file matching SearchMask. Otherwise only files
          // whose name equals it exactly, case included, are kept, such as "Plugin.dll".
          if(String.IsNullOrEmpty(fileName) || file.Name == fileName) {
            list.Add(file.FullName);
          }
        }
      }
      catch(Exception ex) {
        error(ex);
      }
      return list;
    }

    public List<Type> GetPluginTypes<T>(string fileName) where T : class {
      var list = new List<Type>();
      var assemblies = loadAssemblies(fileName);
      foreach(var assembly in assemblies) {
        try {
          var types = assembly.GetTypes();
          foreach(var type in types) {
            // IsAbstract also excludes interfaces, so T may itself be an interface.
            if(typeof(T).IsAssignableFrom(type) && !type.IsAbstract) {
              list.Add(type);
            }
          }
        }
        catch(Exception ex) {
          error(ex);
        }
      }
      return list;
    }

    public List<T> GetPluginInstances<T>(string fileName) where T : class {
      var types = GetPluginTypes<T>(fileName);
      var list = new List<T>();
      foreach(var type in types) {
        var instance = CreateInstance<T>(type);
        if(instance != null) {
          list.Add(instance);
        }
      }
      return list;
    }

    public T CreateInstance<T>(Type type) where T : class {
      try {
        // A created object that is not a T becomes null through as, and GetPluginInstances drops
        // null results.
        return Activator.CreateInstance(type) as T;
      }
      catch(Exception ex) {
        error(ex);
        return default(T);
      }
    }

    private List<Assembly> loadAssemblies(string fileName) {
      var list = new List<Assembly>();
      var dllFiles = GetDllFiles(fileName);
      foreach(var file in dllFiles) {
        try {
          list.Add(Assembly.LoadFile(file));
        }
        catch(Exception ex) {
          error(ex);
        }
      }
      return list;
    }

    private void error(Exception ex) {
      CSU.Call(this, OnError, ex);
      ExceptionHelper.Trace(ex);
    }
  }
}
