using Microsoft.Win32;

namespace DRAREREX.Misc {
  /// <summary>
  /// Reads and writes string values under the product's registry key.
  /// </summary>
  public static class DRAREREXRegInfo {
    public const string DRAREREXRegKey = @"SOFTWARE\DRAREREX";

    /// <summary>
    /// The value keyName under keyPath (LocalMachine or CurrentUser), or defaultValue when the key
    /// or the value is missing.
    /// </summary>
    public static string GetValueUsingFullPath(string keyPath, string keyName, string defaultValue, bool isLocalMachine, RegistryView view) {
      RegistryHive hive = isLocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
      using(RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
      using(RegistryKey key = root.OpenSubKey(keyPath)) {
        object value = key != null ? key.GetValue(keyName) : null;
        return value != null ? value.ToString() : defaultValue;
      }
    }

    /// <summary>
    /// Stores value as keyName under keyPath; with isDeleteOnBlankOrDefault a blank value or one
    /// equal to defaultValue deletes the entry instead.
    /// </summary>
    public static void SetValueUsingFullPath(string keyPath, string keyName, string value, bool isDeleteOnBlankOrDefault, string defaultValue, RegistryView view, RegistryHive hive) {
      using(RegistryKey root = RegistryKey.OpenBaseKey(hive, view))
      using(RegistryKey key = root.CreateSubKey(keyPath)) {
        if(isDeleteOnBlankOrDefault && (string.IsNullOrEmpty(value) || value == defaultValue))
          key.DeleteValue(keyName, false);
        else
          key.SetValue(keyName, value ?? string.Empty);
      }
    }
  }
}
