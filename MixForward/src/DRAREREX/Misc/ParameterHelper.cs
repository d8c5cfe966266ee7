using System;

namespace DRAREREX.Misc
{
    /// <summary>Parameter checks written as extension methods</summary>
    static public class ParameterHelper
    {
        /// <summary>Returns entity, or throws ArgumentNullException (named by the type) when it is null</summary>
        public static T CheckNull<T>(this T entity)
        {
            if (null == entity)
            {
                throw new ArgumentNullException(typeof(T).FullName);
            }

            return entity;
        }
    }
}
