/*
 * Guard helpers that throw argument exceptions for null, empty or out-of-range values. They return
 * the checked value, so calls can be chained inline.
 */
using System;

namespace DRAREREX.Misc {
  public static class ParameterHelper {
    public static T CheckNull<T>(T entity) {
      // The parameter name reported is the type's full name, for example "System.String".
      return CheckNull(entity, typeof(T).FullName);
    }

    public static T CheckNull<T>(T entity, string name) {
      if (entity == null) {
        throw new ArgumentNullException(name);
      }
      return entity;
    }

    public static string CheckString(string value) {
      if(String.IsNullOrEmpty(value)) {
        throw new ArgumentNullException();
      }
      return value;
    }

    public static int CheckInt(int value, int min, int max) {
      // max is exclusive: CheckInt(5, 0, 5) throws, while CheckInt(4, 0, 5) returns 4.
      if(value < min || value >= max) {
        throw new ArgumentOutOfRangeException();
      }
      return value;
    }

    public static int CheckInt(int value, int max) {
      return CheckInt(value, 0, max);
    }

    public static T Limit<T>(T value, T min, T max) where T : IComparable<T> {
      if(value.CompareTo(min) < 0) return min;
      if(value.CompareTo(max) > 0) return max;
      return value;
    }
  }
}
