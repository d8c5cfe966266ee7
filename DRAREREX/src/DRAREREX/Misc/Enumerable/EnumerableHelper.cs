/*
 * Sequence extensions: ConvertAll maps lazily through Select, and ForEach runs the action on each
 * item at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAREREX.Misc.Enumerable {
  public static class EnumerableHelper {
    public static IEnumerable<TOutput> ConvertAll<T, TOutput>(this IEnumerable<T> enumerable, Converter<T, TOutput> converter) {
      ParameterHelper.CheckNull(enumerable);
      ParameterHelper.CheckNull(converter);
      // The null checks run at call time, but the converter runs only when the result is
      // enumerated.
      return enumerable.Select(o => converter(o));
    }

    public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action) {
      ParameterHelper.CheckNull(enumerable);
      ParameterHelper.CheckNull(action);
      foreach (T item in enumerable) {
        action(item);
      }
    }
  }
}
