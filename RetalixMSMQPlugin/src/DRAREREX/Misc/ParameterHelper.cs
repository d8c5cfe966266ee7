/*
 * Argument guards that throw on null, empty or out-of-range input and otherwise return the value
 * unchanged, so they can be used inline, plus a clamp that never throws.
 */
using System;

namespace DRAREREX.Misc
{
    public static class ParameterHelper
    {
        public static T CheckNull<T>(T entity)
        {
            // The type's full name becomes the reported parameter name, e.g. System.Text.Encoding
            // when StringEncoder checks its encoding.
            return CheckNull<T>(entity, typeof(T).FullName);
        }

        public static T CheckNull<T>(T entity, string name)
        {
            if (entity == null)
                throw new ArgumentNullException(name);
            return entity;
        }

        public static string CheckString(string value)
        {
            if(string.IsNullOrEmpty(value))
                throw new ArgumentNullException();
            return value;
        }

        public static int CheckInt(int value, int min, int max)
        {
            // The range is half-open, so min is allowed and max is not: with min 0 and max 5, 4
            // passes and 5 throws.
            if (value < min || value >= max)
                throw new ArgumentOutOfRangeException();
            return value;
        }
        
        public static int CheckInt(int value, int max)
        {
            return CheckInt(value, 0, max);
        }

        /// <summary>
        /// Clamps instead of throwing: Limit(12, 0, 10) returns 10 and Limit(-3, 0, 10) returns 0.
        /// </summary>
        public static T Limit<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            else if (value.CompareTo(max) > 0)
                return max;
            return value;
        }
    }
}
