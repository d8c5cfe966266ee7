/*
 * Keeps properties of an INotifyPropertyChanged object in step with registry values. Each Bind
 * call records a RegistryInfo under the property name and loads the stored value, or the default,
 * into the property at once. Later PropertyChanged events copy the property value into the
 * RegistryInfo and write it out at once when IsAutoSaving is on, otherwise when Save is called.
 * Values are stored as strings, with bool, int and decimal converted both ways, and Load rereads
 * every binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using DRAREREX.Misc.Reflection;

namespace DRAREREX.Misc {
  public class RegistryBinding {
    private const string VALUE_KEY_TRUE = "1";
    /// <summary>
    /// Registry key that stores FALSE information
    /// </summary>
    private const string VALUE_KEY_FALSE = "0";
    ///<summary>
    /// Registry key that stores INT information
    /// </summary>
    private const string VALUE_KEY_ZERO = "0";
    /// <summary>
    /// Keyed by the data source property name, so each property has at most one binding, and
    /// binding it again replaces its settings.
    /// </summary>
    private readonly Dictionary<string, RegistryInfo> _bindings = new Dictionary<string, RegistryInfo>();

    private Dictionary<string, RegistryInfo> Bindings {
      get { return _bindings; }
    }

    private INotifyPropertyChanged DataSource { get; set; }

    /// <summary>
    /// set on/off autosaving
    /// </summary>
    public bool IsAutoSaving { get; set; }

    public RegistryBinding(INotifyPropertyChanged dataSource, bool isAutoSaving = false) {
      DataSource = dataSource;
      // The constructor dereferences dataSource, so it must not be null; this class never removes
      // the handler.
      DataSource.PropertyChanged += dataSourcePropertyChanged;
      IsAutoSaving = isAutoSaving;
    }

    public void Bind<T>(Expression<Func<T>> propertyExpression, string keyName, string defaultValue, bool isDeleteOnBlankOrDefault = false, Microsoft.Win32.RegistryView regPlatform = Microsoft.Win32.RegistryView.Default) {
      BindUsingFullPath(propertyExpression, DRAREREXRegInfo.DRAREREXRegKey, keyName, defaultValue, isDeleteOnBlankOrDefault, regPlatform);
    }

    public void Bind<T>(Expression<Func<T>> propertyExpression, string keyName, string subKeyName, string defaultValue, bool isDeleteOnBlankOrDefault = false, Microsoft.Win32.RegistryView regPlatform = Microsoft.Win32.RegistryView.Default) {
      // Path.Combine joins the base key path and keyName with a backslash, so keyName "Settings"
      // becomes a child key of the base path.
      var keyPath = Path.Combine(DRAREREXRegInfo.DRAREREXRegKey, keyName);
      BindUsingFullPath(propertyExpression, keyPath, subKeyName, defaultValue, isDeleteOnBlankOrDefault, regPlatform);
    }

    /// <summary>
    /// binds dataSource object property that is indicated by propertyName, to registry key and subkey
    /// assigns default value to dataSource object property if regiistry is empty,
    /// if dataSource autosaving flag is on, om any propertyChanged event binded value will be stored into registry
    /// </summary>
    public void BindUsingFullPath<T>(Expression<Func<T>> propertyExpression, string keyPath, string keyName, string defaultValue, bool isDeleteOnBlankOrDefault = false, Microsoft.Win32.RegistryView regPlatform = Microsoft.Win32.RegistryView.Default) {      
      var propertyName = ReflectionHelper.GetPropertyName(propertyExpression);
      // The property type is read here so that loadInfo and saveInfo can choose a converter; a
      // property that is not public makes this throw.
      var propertyType = ReflectionHelper.GetPropertyType(DataSource, propertyName);
      RegistryInfo reg;
      if(Bindings.TryGetValue(propertyName, out reg)) {
        reg.KeyPath = keyPath;
        reg.KeyName = keyName;
        reg.IsDeleteOnBlankOrDefault = isDeleteOnBlankOrDefault;
        reg.DefaultValue = defaultValue;
        reg.PropertyType = propertyType;
        reg.RegistryViewPlatform = regPlatform;
      }
      else {
        reg = new RegistryInfo {
          KeyPath = keyPath,
          KeyName = keyName,
          IsDeleteOnBlankOrDefault = isDeleteOnBlankOrDefault,
          DefaultValue = defaultValue,
          PropertyType = propertyType,
          RegistryViewPlatform = regPlatform
        };
        // The entry is added before loadInfo, so that if setting the property raises
        // PropertyChanged, the handler finds this binding.
        Bindings.Add(propertyName, reg);
      }
      loadInfo(reg, propertyName);
    }

    public void Save() {
      foreach (var info in Bindings.Values) {
        saveInfo(info);
      }
    }

    public void Load() {
      RegistryInfo info;
      foreach (var propertyName in Bindings.Keys) {
        if (Bindings.TryGetValue(propertyName, out info)) {
          loadInfo(info, propertyName);
        }
      }
    }

    #region private methods
    private void dataSourcePropertyChanged(object sender, PropertyChangedEventArgs e) {
      RegistryInfo reg;
      // A null or empty name means every property changed.
      if(string.IsNullOrEmpty(e.PropertyName)) {
        foreach(var propertyName in Bindings.Keys) {
          dataSourcePropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        return;
      }
      if(Bindings.TryGetValue(e.PropertyName, out reg)) {
        // reg.Value tracks the current property value, so Save and autosave write what the object
        // holds now.
        reg.Value = ReflectionHelper.GetPropertyValue(DataSource, e.PropertyName);
        if(IsAutoSaving) {
          saveInfo(reg);
        }
      }
    }

    /// <summary>
    /// load registry information into dataSource object property
    /// </summary>
    /// <param name="reg">keeps registry information</param>
    /// <param name="propertyName">the name of data source property</param>
    private void loadInfo(RegistryInfo reg, string propertyName) {
      var value = DRAREREXRegInfo.GetValueUsingFullPath(reg.KeyPath, reg.KeyName, reg.DefaultValue, true, reg.RegistryViewPlatform);
      var dictionary = new Dictionary<Type, Func<string, object>> {
        {typeof (bool), s => s == VALUE_KEY_TRUE},
        {typeof (int), s => {
          int result;
          // Unparsable or empty text loads as 0; for example, "abc" becomes 0.
          return int.TryParse(value, out result) ? result : 0;
        }},
        {typeof (decimal), s => {
          decimal result;
          // Only a sign, digits and a point in invariant culture are accepted, so "1,5" becomes 0.
          return decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result) ? result : 0;
        }}
      };
      Func<string, object> converter;
      // Only properties of exactly bool, int or decimal are converted; for every other type, the
      // registry string is passed to the setter as it is.
      reg.Value = dictionary.TryGetValue(reg.PropertyType, out converter) ? converter(value) : value;
      ReflectionHelper.SetPropertyValue(DataSource, propertyName, reg.Value);
    }

    /// <summary>
    /// converts registry value into string, stores the string into registry
    /// </summary>
    /// <param name="reg">keeps registry information</param>
    private static void saveInfo(RegistryInfo reg) {
      var dictionary = new Dictionary<Type, Func<object, string>> {
        {typeof (bool), obj => (obj as bool?).GetValueOrDefault() ? VALUE_KEY_TRUE : VALUE_KEY_FALSE},
        {typeof (int), obj => (obj as int?).HasValue ? obj.ToString() : VALUE_KEY_ZERO},
        {typeof (decimal), obj => (obj as decimal?).HasValue ? ((decimal)obj).ToString(CultureInfo.InvariantCulture) : VALUE_KEY_ZERO}
      };
      Func<object, string> converter;
      var value = dictionary.TryGetValue(reg.PropertyType, out converter) ? converter(reg.Value) : reg.Value.ToString();
      // Values are written under HKEY_LOCAL_MACHINE in the chosen registry view.
      DRAREREXRegInfo.SetValueUsingFullPath(reg.KeyPath, reg.KeyName, value, reg.IsDeleteOnBlankOrDefault, reg.DefaultValue, reg.RegistryViewPlatform, Microsoft.Win32.RegistryHive.LocalMachine);
    }
    #endregion

    #region private classes
    /// <summary>
    /// Per-binding state: where the value lives, its default, the property type used for
    /// conversion, and Value, the last value loaded or seen through PropertyChanged.
    /// </summary>
    private class RegistryInfo {
      public string KeyPath;
      public string KeyName;
      public bool IsDeleteOnBlankOrDefault;
      public string DefaultValue;
      public object Value;
      public Type PropertyType;
      public Microsoft.Win32.RegistryView RegistryViewPlatform;
    }
    #endregion
  }
}
