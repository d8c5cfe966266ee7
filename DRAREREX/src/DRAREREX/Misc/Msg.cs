using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DRAREREX.Misc {
  /// <summary>
  /// A message between the core and a program: source type, source id, action and named text
  /// parameters. Its text form, which Msg(string) reads back, is
  /// <c>type|id|action|name1&lt;value1&gt;,name2&lt;value2&gt;</c>, on one line: the characters
  /// \ | &lt; &gt; , inside a field are escaped with a backslash, line breaks as \n and \r. Typed values are written in invariant culture,
  /// bools as 1/0. A list ("union") named N is kept flat: N.count, and parameter P of item i as N.P.i.
  /// </summary>
  public class Msg {
    private const char FIELD = '|';
    private const char OPEN = '<';
    private const char CLOSE = '>';
    private const char NEXT = ',';
    private const char ESCAPE = '\\';
    private const string SPECIAL = "\\|<>,";
    private const string COUNT = "{0}.count";
    private const string UNION_ITEM = "{0}.{1}.{2}";
    private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

    private readonly List<string> _names = new List<string>();
    private readonly Dictionary<string, string> _params = new Dictionary<string, string>();

    public string SourceType { get; set; }
    public string SourceId { get; set; }
    public string Action { get; set; }

    public Msg(string type, string id, string action) {
      SourceType = type ?? string.Empty;
      SourceId = id ?? string.Empty;
      Action = action ?? string.Empty;
    }

    /// <summary>
    /// Reads the text form written by ToString; an empty or null text gives an empty message.
    /// </summary>
    public Msg(string text) : this(string.Empty, string.Empty, string.Empty) {
      if(string.IsNullOrEmpty(text))
        return;
      List<string> fields = split(text);
      SourceType = fields.Count > 0 ? fields[0] : string.Empty;
      SourceId = fields.Count > 1 ? fields[1] : string.Empty;
      Action = fields.Count > 2 ? fields[2] : string.Empty;
      if(fields.Count > 3)
        parseParams(fields[3]);
    }

    public bool ContainsParam(string name) {
      return _params.ContainsKey(name);
    }

    /// <summary>
    /// A missing parameter reads as an empty string.
    /// </summary>
    public string GetParam(string name) {
      string value;
      return _params.TryGetValue(name, out value) ? value : string.Empty;
    }

    public int GetParamAsInt32(string name) {
      string value = GetParam(name);
      return value.Length == 0 ? 0 : int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    public bool GetParamAsBool(string name) {
      string value = GetParam(name);
      if(value.Length == 0)
        return false;
      int number;
      if(int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
        return number != 0;
      return bool.Parse(value);
    }

    public Guid GetParamAsGuid(string name) {
      string value = GetParam(name);
      return value.Length == 0 ? Guid.Empty : new Guid(value);
    }

    public DateTime GetParamAsDate(string name) {
      string value = GetParam(name);
      return value.Length == 0 ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture);
    }

    public void SetParam(string name, string value) {
      if(!_params.ContainsKey(name))
        _names.Add(name);
      _params[name] = value ?? string.Empty;
    }

    /// <summary>
    /// Writes a typed value as text: bools as 1/0, dates as yyyy-MM-dd HH:mm:ss.fff, byte arrays
    /// in Base64, numbers in invariant culture; null (e.g. an empty int?) as an empty string.
    /// </summary>
    public void SetParam<T>(string name, T value) {
      SetParam(name, toText(value));
    }

    public void SetParamInt(string name, int value) {
      SetParam(name, value.ToString(CultureInfo.InvariantCulture));
    }

    public int GetCount(string name) {
      return GetParamAsInt32(string.Format(COUNT, name));
    }

    public void SetCount(string name, int count) {
      SetParamInt(string.Format(COUNT, name), count);
    }

    /// <summary>
    /// The items of the list named name, each a Msg of type name with its index as id.
    /// </summary>
    public IEnumerable<Msg> GetUnion(string name) {
      int count = GetCount(name);
      List<Msg> items = new List<Msg>();
      for(int i = 0; i < count; i++)
        items.Add(new Msg(name, i.ToString(CultureInfo.InvariantCulture), string.Empty));
      foreach(string key in _names) {
        string param;
        int index = unionIndex(name, key, out param);
        if(index >= 0 && index < count)
          items[index].SetParam(param, _params[key]);
      }
      return items;
    }

    /// <summary>
    /// Replaces the list named name by items, numbered in the order given.
    /// </summary>
    public void SetUnion(string name, IEnumerable<Msg> items) {
      int old = GetCount(name);
      foreach(string key in _names.ToList()) {
        string param;
        int index = unionIndex(name, key, out param);
        if(index >= 0 && index < old)
          removeParam(key);
      }
      int count = 0;
      foreach(Msg item in items) {
        foreach(string key in item._names)
          SetParam(string.Format(UNION_ITEM, name, key, count), item._params[key]);
        count++;
      }
      SetCount(name, count);
    }

    public override string ToString() {
      StringBuilder sb = new StringBuilder();
      escape(sb, SourceType).Append(FIELD);
      escape(sb, SourceId).Append(FIELD);
      escape(sb, Action).Append(FIELD);
      for(int i = 0; i < _names.Count; i++) {
        if(i > 0)
          sb.Append(NEXT);
        escape(sb, _names[i]).Append(OPEN);
        escape(sb, _params[_names[i]]).Append(CLOSE);
      }
      return sb.ToString();
    }

    #region private methods
    private void removeParam(string name) {
      if(_params.Remove(name))
        _names.Remove(name);
    }

    /// <summary>
    /// The item index of key when it is parameter param of an item of the list name (name.param.index), else -1.
    /// </summary>
    private static int unionIndex(string name, string key, out string param) {
      param = null;
      string prefix = name + ".";
      if(!key.StartsWith(prefix, StringComparison.Ordinal))
        return -1;
      string rest = key.Substring(prefix.Length);
      int dot = rest.LastIndexOf('.');
      int index;
      if(dot <= 0 || !int.TryParse(rest.Substring(dot + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
        return -1;
      param = rest.Substring(0, dot);
      return index;
    }

    private static string toText(object value) {
      if(value == null)
        return string.Empty;
      if(value is bool)
        return (bool)value ? "1" : "0";
      if(value is DateTime)
        return ((DateTime)value).ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
      if(value is byte[])
        return Convert.ToBase64String((byte[])value);
      IFormattable formattable = value as IFormattable;
      return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }

    private static char unescape(char c) {
      return c == 'n' ? '\n' : c == 'r' ? '\r' : c;
    }

    private static StringBuilder escape(StringBuilder sb, string text) {
      foreach(char c in text) {
        if(c == '\n')
          sb.Append(ESCAPE).Append('n');
        else if(c == '\r')
          sb.Append(ESCAPE).Append('r');
        else if(SPECIAL.IndexOf(c) >= 0)
          sb.Append(ESCAPE).Append(c);
        else
          sb.Append(c);
      }
      return sb;
    }

    /// <summary>
    /// Splits the text at unescaped '|' into at most four fields; the fourth keeps its escapes.
    /// </summary>
    private static List<string> split(string text) {
      List<string> fields = new List<string>();
      StringBuilder field = new StringBuilder();
      for(int i = 0; i < text.Length; i++) {
        char c = text[i];
        if(fields.Count == 3) {
          // the parameters are unescaped by parseParams
          field.Append(text, i, text.Length - i);
          break;
        }
        if(c == ESCAPE && i + 1 < text.Length) {
          field.Append(unescape(text[++i]));
        }
        else if(c == FIELD) {
          fields.Add(field.ToString());
          field.Length = 0;
        }
        else {
          field.Append(c);
        }
      }
      fields.Add(field.ToString());
      return fields;
    }

    private void parseParams(string text) {
      StringBuilder name = new StringBuilder();
      StringBuilder value = new StringBuilder();
      bool inValue = false;
      for(int i = 0; i < text.Length; i++) {
        char c = text[i];
        if(c == ESCAPE && i + 1 < text.Length) {
          (inValue ? value : name).Append(unescape(text[++i]));
        }
        else if(!inValue && c == OPEN) {
          inValue = true;
        }
        else if(inValue && c == CLOSE) {
          SetParam(name.ToString(), value.ToString());
          name.Length = 0;
          value.Length = 0;
          inValue = false;
        }
        else if(!inValue && c == NEXT) {
          name.Length = 0;
        }
        else {
          (inValue ? value : name).Append(c);
        }
      }
    }
    #endregion
  }
}
