using System;

namespace DRAREREX.Misc
{
    /// <summary>Помощник, для провек параметров методов</summary>
    static public class ParameterHelper
    {
        /// <summary>Проверяет входной объект на null</summary>
        /// <typeparam name="T">Тип входного объекта</typeparam>
        /// <param name="entity">Проверяемый объект</param>
        /// <returns>
        /// <b>T</b> - проверяемый объект. <br/>
        /// Исключения в случае <b>null</b>:
        /// <list type="Bullet">
        /// <item>
        ///     <description>ArgumentNullException </description>
        /// </item>
        /// </list>
        /// </returns>
        public static T CheckNull<T>(T entity)
        {
            // The exception's parameter name is the full type name, e.g. "System.String", not the
            // caller's argument name.
            return CheckNull(entity, typeof(T).FullName);
        }

        /// <summary>Проверяет входной объект на null</summary>
        /// <typeparam name="T">Тип входного объекта</typeparam>
        /// <param name="entity">Проверяемый объект</param>
        /// <param name="name">Имя выбрасываемого исключения</param>
        /// <returns>
        /// <b>T</b> - проверяемый объект. <br/>
        /// Исключения в случае <b>null</b>:
        /// <list type="Bullet">
        /// <item>
        ///     <description>ArgumentNullException </description>
        /// </item>
        /// </list>
        /// </returns>
        public static T CheckNull<T>(T entity, string name)
        {
            // For a non-nullable value type T this comparison is always false, so such values pass
            // unchanged.
            if (null == entity)
            {
                throw new ArgumentNullException(name);
            }

            return entity;
        }

        /// <summary>Проверяет строковый объект на NullOrEmpty</summary>
        /// <param name="value">Проверяемый объект</param>
        /// <returns>
        /// <b>string</b> - проверяемый объект. <br/>
        /// Исключения в случае проверки:
        /// <list type="Bullet">
        /// <item>
        ///     <description>ArgumentNullException </description>
        /// </item>
        /// </list>
        /// </returns>
        public static string CheckString(string value)
        {
            // An empty string is reported as ArgumentNullException too, with no parameter name.
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException();
            }

            return value;
        }

        /// <summary>Проверяет числовой объект на вхождение в диапазон [min, max)</summary>
        /// <param name="value">Проверяемый объект</param>
        /// <param name="min">Нижняя грань проверки</param>
        /// <param name="max">Верхняя грань проверки</param>
        /// <returns>
        /// <b>int</b> - проверяемый объект. <br/>
        /// Исключения в случае проверки:
        /// <list type="Bullet">
        /// <item>
        ///     <description>ArgumentOutOfRangeException </description>
        /// </item>
        /// </list>
        /// </returns>
        public static int CheckInt(int value, int min, int max)
        {
            // The upper bound is exclusive: CheckInt(4, 0, 5) passes and CheckInt(5, 0, 5) throws.
            if (value < min || value >= max)
            {
                throw new ArgumentOutOfRangeException();
            }

            return value;
        }

        /// <summary>Проверяет числовой объект на вхождение в диапазон [0, max)</summary>
        /// <param name="value">Проверяемый объект</param>
        /// <param name="max">Верхняя грань проверки</param>
        /// <returns>
        /// <b>int</b> - проверяемый объект. <br/>
        /// Исключения в случае проверки:
        /// <list type="Bullet">
        /// <item>
        ///     <description>ArgumentOutOfRangeException </description>
        /// </item>
        /// </list>
        /// </returns>
        public static int CheckInt(int value, int max)
        {
            // Fits index checks: CheckInt(i, array.Length) accepts 0 through Length - 1.
            return CheckInt(value, 0, max);
        }

        /// <summary>Ограничивает значение <b>value</b> заданным диапазоном</summary>
        /// <typeparam name="T">Тип сравниваемых данных</typeparam>
        /// <param name="value">Сравниваемое значение</param>
        /// <param name="min">Минимальная граница диапазона ограничения</param>
        /// <param name="max">Максимальная граница диапазона ограничения</param>
        /// <returns>
        /// Если value меньше min, возвращает min;
        /// если больше max - возвращает max, если находится внутри диапазона,
        /// то возвращает value
        /// </returns>
        public static T Limit<T>(T value, T min, T max) where T: IComparable<T>
        {
            // Unlike CheckInt, both bounds are inclusive and nothing is thrown. Limit(7, 0, 5)
            // gives 5, Limit(-1, 0, 5) gives 0, and Limit(5, 0, 5) gives 5.
            if (value.CompareTo(min) < 0)
            {
                return min;
            }

            // min is tested first, so if min is greater than max, a value below min still returns
            // min.
            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
