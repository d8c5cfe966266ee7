/*
 * Detects a second running copy through a named mutex keyed by the entry assembly's GuidAttribute,
 * created once on first use of the class. If there is no entry assembly or no GUID, the reason is
 * kept and AlreadyExists throws NotSupportedException with it.
 */
using System;
using System.Reflection;
using Runtime = System.Runtime;
using Threading = System.Threading;

namespace DRAREREX.Misc {
  public static class SingleAppInstance {
    private const string NO_GUID = "Assembly has no guid";
    private const string FROM_UNMANAGED = "Assembly has been loaded from an unmanaged application";

    private static readonly Threading.Mutex _instance = createMutex();

    /// <summary>
    /// Because this field has no initializer, the message createMutex writes while _instance is
    /// being initialized is not reset afterwards.
    /// </summary>
    private static string _error;



    public static bool AlreadyExists {
      get {
        if(_error != null) {
          throw new NotSupportedException(_error);
        }
        // A zero-timeout WaitOne takes a free mutex and keeps it, so the holder gets false while
        // other processes get true.
        return !_instance.WaitOne(0, false);
      }
    }

    private static Threading.Mutex createMutex() {
      var assembly = Assembly.GetEntryAssembly();
      if(assembly == null) {
        _error = FROM_UNMANAGED;
        return null;
      }
      var att = Attribute.GetCustomAttribute(assembly, typeof(Runtime.InteropServices.GuidAttribute)) as Runtime.InteropServices.GuidAttribute;
      if(att == null) {
        _error = NO_GUID;
        return null;
      }
      return new Threading.Mutex(false, att.Value);
    }
  }
}
