using System;
using System.Linq;

namespace DRAREREX.Misc.Array
{
    /// <summary>Класс расширения для массивов</summary>
    public static class ArrayHelper
    {
        /// <summary>Преобразует все элементы массива в другой тип.</summary>
        /// <typeparam name="T">Тип элементов исходного массива.</typeparam>
        /// <typeparam name="TOutput">Тип элементов результирующего массива.</typeparam>
        /// <param name="array">Исходный массив</param>
        /// <param name="converter">
        /// Метод конвертации элемента массива из одного типа в другой. 
        /// Функция возвращает соответствующей элемент нового массива.
        /// </param>
        /// <returns>
        /// <b>null</b> - входной массив был <b>null</b> (ничего страшного);<br/>
        /// <b>TOutput[]</b> - выходной массив.
        /// </returns>
        public static TOutput[] ConvertAll<T, TOutput>(this T[] array, Converter<T, TOutput> converter)
        {
            // A null array gives null, not an empty array, so callers still need to check the
            // result. Remove and Find follow the same rule.
            return array != null ? System.Array.ConvertAll(array, converter) : null;
        }

        /// <summary>Выполняет действия на каждом элементе массива.</summary> 
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array">Исходный массив</param>
        /// <param name="action">Делегат, выполнения действий над элементами массива</param> 
        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            if (array != null)
            {
                System.Array.ForEach(array, action);
            }
        }

        /// <summary>Добавляет массив конец текущего массива.</summary>
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array1">Первый массив (исходный).</param>
        /// <param name="array2">Добавляемый массив.</param>
        /// <returns>
        /// Результирующий массив. 
        /// (Если один из входных массивов объекта было <b>null</b>, то возвращается копия другого массива; 
        /// если оба входных массива были <b>null</b>, то возвращается пустой массив)
        /// </returns>
        public static T[] Add<T>(this T[] array1, T[] array2)
        {
            // Null inputs count as empty, so Add never returns null. Null plus null gives an empty
            // array, and {1, 2} plus {3} gives {1, 2, 3}.
            array1 = array1 != null ? array1 : new T[0];
            array2 = array2 != null ? array2 : new T[0];

            var result = array1;
            // result is grown to the combined length, then array2 is copied into the tail starting
            // at index array1.Length.
            System.Array.Resize(ref result, array1.Length + array2.Length);
            System.Array.Copy(array2, 0, result, array1.Length, array2.Length);

            return result;
        }

        /// <summary>Добавляет элемент к текущему массиву.</summary>
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array">Массив, к которому добавляется элемент.</param>
        /// <param name="item">Элемент.</param>
        /// <returns>Результирующий массив.</returns>
        public static T[] Add<T>(this T[] array, T item)
        {
            return Add(array, new[] { item });
        }

        /// <summary>Отбирает элементы из массива в соответствии с функциональным условием</summary>
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array">Исходный массив</param>
        /// <param name="predicate">Функция, по которой отбираются результирующие элементы.</param>
        /// <returns>
        /// <b>null</b> - входной массив был <b>null</b> (ничего страшного);<br/>
        /// <b>[]</b> - пустой массив, если не нашлось подходящих элементов;<br/>
        /// <b>TOutput[]</b> - выходной массив.
        /// </returns>
        public static T[] Remove<T>(this T[] array, Func<T, bool> predicate)
        {
            // The predicate is checked before the array, so a null predicate throws even when the
            // array is null.
            ParameterHelper.CheckNull(predicate);

            if (array != null)
            {
                // Every matching element is removed, not just the first: removing 1 from {1, 2, 1}
                // gives {2}.
                return array.Where(t => !predicate(t)).ToArray();
            }
            else
            {
                return null;
            }
        }

        /// <summary>Удаляет элемент из массива.</summary>
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array">Массив из которого необходимо убрать элемент.</param>
        /// <param name="element">Элемент, который необходимо удалить.</param>
        /// <returns>Результирующий массив.</returns>
        public static T[] Remove<T>(this T[] array, T element)
        {
            // object.Equals handles null on either side, so null elements can be removed too.
            return Remove(array, t => object.Equals(t, element));
        }

        /// <summary>Удаляет элемент из массива по заданному индексу</summary>
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array">Массив из которого необходимо убрать элемент.</param>
        /// <param name="index">Индекс.</param>
        /// <returns>Результирующий массив.</returns>
        /// <exception cref="ArgumentNullException">Если один из входных параметров <b>null</b></exception>
        public static T[] RemoveAt<T>(this T[] array, int index)
        {
            // Here a null array throws, unlike the null-tolerant helpers above.
            ParameterHelper.CheckNull(array);

            // An index outside the array, negative included, matches no element, so the result is
            // a full copy rather than an exception.
            return array.Where((t, i) => (i != index)).ToArray();
        }

        /// <summary>Ищет в массиве первый элемент, удовлетврояющий предикату.</summary>
        /// <typeparam name="T">Тип элементов массива.</typeparam>
        /// <param name="array">Исходный массив.</param>
        /// <param name="predicate">Функция, возвращающая <b>true</b>, если найден нужный элемент.</param>
        /// <returns>
        /// <b>default(T)</b> - входной массив был <b>null</b> или не нашлось подходящих элементов; <br/>
        /// <b>T</b> - найденный элемент.
        /// </returns>
        public static T Find<T>(this T[] array, Func<T, bool> predicate)
        {
            // As in Remove, a null predicate throws before the array is looked at.
            ParameterHelper.CheckNull(predicate);

            if (array != null)
            {
                // For value types a miss returns default(T), e.g. 0 for int, which cannot be told
                // apart from a found zero.
                return array.FirstOrDefault(predicate);
            }
            else
            {
                return default(T);
            }
        }
    }
}
