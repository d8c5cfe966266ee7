/*
 * Array extensions that build new arrays rather than changing the input, for conversion,
 * iteration, concatenation, removal and search. Most of them treat a null array as empty or pass
 * the null through, but RemoveAt needs a non-null array.
 */
using System;
using System.Linq;

namespace DRAREREX.Misc.Array {
  public static class ArrayHelper {
    public static TOutput[] ConvertAll<T, TOutput>(this T[] array, Converter<T, TOutput> converter) {
      return array != null ? System.Array.ConvertAll(array, converter) : null;
    }

    public static void ForEach<T>(this T[] array, Action<T> action) {
      if(array != null) {
        System.Array.ForEach(array, action);
      }
    }

    /// <summary>
    /// A null on either side counts as empty. When array2 is empty, Array.Resize keeps the length
    /// and returns array1 itself. Otherwise a new array holds array1 followed by array2, so {1,2}
    /// plus {3} gives {1,2,3}.
    /// </summary>
    public static T[] Add<T>(this T[] array1, T[] array2) {
      if(array1 == null) array1 = new T[0];
      if(array2 == null) array2 = new T[0];
      T[] result = array1;
      System.Array.Resize(ref result, array1.Length + array2.Length);
      System.Array.Copy(array2, 0, result, array1.Length, array2.Length);
      return result;
    }

    public static T[] Add<T>(this T[] array, T item) {
      return array.Add(new[] {item});
    }

    public static T[] Remove<T>(this T[] array, Func<T, bool> predicate) {
      ParameterHelper.CheckNull(predicate);
      return array != null ? array.Where(t => !predicate(t)).ToArray() : null;
    }

    public static T[] Remove<T>(this T[] array, T element) {
      return array.Remove(t => Equals(t, element));
    }

    public static T[] RemoveAt<T>(this T[] array, int index) {
      ParameterHelper.CheckNull(array);
      // An index outside the array matches no element, so the result is an unchanged copy.
      return array.Where((t, i) => index != i).ToArray();
    }

    public static T Find<T>(this T[] array, Func<T, bool> predicate) {
      ParameterHelper.CheckNull(predicate);
      return array != null ? array.FirstOrDefault(predicate) : default(T);
    }
  }
}
