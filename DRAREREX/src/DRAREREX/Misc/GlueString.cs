/*
 * Builds a string by adding pieces with + and putting Separator between non-empty pieces. Each +
 * changes the same instance and returns it.
 */
using System;
using System.Text;

namespace DRAREREX.Misc {
  public class GlueString {
    public string Separator { get; set; }
    private StringBuilder _builder = new StringBuilder();

    public GlueString(string separator = null) {
      Separator = separator;
    }

    public override string ToString() {
      return _builder.ToString();
    }

    public static GlueString operator +(GlueString glue, string s) {
      ParameterHelper.CheckNull(glue);
      // No separator goes before the first piece or around null or empty pieces. With ", ", adding
      // "a", then "", then "b" gives "a, b".
      if(glue._builder.Length > 0 && !String.IsNullOrEmpty(s)) {
        glue._builder.Append(glue.Separator);
      }
      glue._builder.Append(s);
      return glue;
    }

    public static GlueString operator +(GlueString glue, object o) {
      return glue + (o != null ? o.ToString() : null);
    }

    public static implicit operator String(GlueString glue) {
      if(glue == null) return null;
      return glue.ToString();
    }
  }
}
