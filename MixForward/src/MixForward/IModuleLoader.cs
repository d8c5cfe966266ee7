/*
 * Defines plugin loading: list DLL paths under a base folder, load one by full path, and callbacks
 * for start, per-module percent, errors and loaded count.
 */
using System.Collections.Specialized;

namespace MixForward
{
    public interface IModuleLoader<PluginT> where PluginT : class
    {
        StringCollection GetDlls(string basePath);
        PluginT LoadLibrary(string fullModulePath);
    }

    public delegate void LoadProcess(string szNameModule, int nPercent);
    public delegate void LoadError(string szErrorModule);
    public delegate void LoadStart(string szFolder);
    public delegate void LoadEnd(int nModuleLoaded);
}
