using System.Collections;
using System.Collections.Generic;

namespace DRAREREX.Misc
{
    /// <summary>
    /// A set of listeners of type T; enumerating it walks a copy, so listeners may come and go
    /// meanwhile.
    /// </summary>
    class DRAREREXNotification<T> : IEnumerable<T>
    {
        private readonly List<T> _listeners = new List<T>();

        public void Add(T listener)
        {
            lock (_listeners)
            {
                if (!_listeners.Contains(listener))
                    _listeners.Add(listener);
            }
        }

        public void Remove(T listener)
        {
            lock (_listeners)
                _listeners.Remove(listener);
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_listeners)
                return new List<T>(_listeners).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
