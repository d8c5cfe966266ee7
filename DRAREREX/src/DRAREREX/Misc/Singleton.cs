/*
 * Provides one shared T per type argument, built once in a nested type's static field through
 * Activator, with non-public constructors allowed.
 */
using System;

namespace DRAREREX.Misc
{
    public class Singleton<T> where T : class
    {
        private sealed class SingletonCreator
        {
            private static readonly T instance = (T)Activator.CreateInstance(typeof(T), true); 

            public static T CreatorInstance
            {
                get { return instance; }
            }
        }

        public static T Instance
        {
            get { return SingletonCreator.CreatorInstance; }
        }
    }
}
