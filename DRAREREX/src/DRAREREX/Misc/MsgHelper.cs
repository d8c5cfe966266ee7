/*
 * Reads typed values and lists from a Msg, returning the type's default when a parameter is
 * absent. A list is stored as a count under its own name plus one parameter per item, named
 * "name.index". SetList writes that layout and GetList reads it back through per-item getters such
 * as GetImage, which decodes base64 bytes into an image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DRAREREX.Misc {
  public class MsgHelper {
    private const string INDEX = "{0}.{1}";

    public static Guid GetGuid(Msg msg, string name) {
      return get(msg, name, () => msg.GetParamAsGuid(name));
    }

    public static DateTime GetTime(Msg msg, string name) {
      return get(msg, name, () => msg.GetParamAsDate(name));
    }

    public static string GetString(Msg msg, string name) {
      return get(msg, name, () => msg.GetParam(name));
    }

    public static int GetInt(Msg msg, string name) {
      return get(msg, name, () => msg.GetParamAsInt32(name));
    }

    public static Image GetImage(Msg msg, string name) {
      return ImageHelper.GetImage(GetByteArray(msg, name));
    }

    public static List<Image> GetImages(Msg msg, string name) {
      return GetList(msg, name, paramName => GetImage(msg, paramName));
    }

    public static byte[] GetByteArray(Msg msg, string name) {
      // The parameter holds base64 text; a value that is present but malformed makes Convert throw
      // FormatException.
      return get(msg, name, () => Convert.FromBase64String(msg.GetParam(name)));
    }

    public static List<byte[]> GetByteArrays(Msg msg, string name) {
      return GetList(msg, name, paramName => GetByteArray(msg, paramName));
    }

    public static List<T> GetList<T>(Msg msg, string name, Func<string, T> getter) {
      int count = msg.GetCount(name);
      List<T> list = new List<T>();
      for(int i = 0; i < count; i++) {
        // For name "photos" and i = 2, this is "photos.2".
        string paramName = ParamName(name, i);
        list.Add(get(msg, paramName, () => getter(paramName)));
      }
      return list;
    }

    public static string ParamName(string name, int index) {
      return String.Format(INDEX, name, index);
    }

    public static void SetList<T>(Msg msg, string name, List<T> values) {
      // A null list writes nothing, not even a count.
      if(values != null) {
        int count = values.Count;
        msg.SetCount(name, count);
        for(int i = 0; i < count; i++) {
          msg.SetParam(ParamName(name, i), values[i]);
        }
      }
    }

    private static T get<T>(Msg msg, string name, Func<T> getter) {
      // The getter runs only when the parameter exists, so absent parameters never reach the
      // conversion.
      return msg.ContainsParam(name) ? getter() : default(T);
    }
  }
}
