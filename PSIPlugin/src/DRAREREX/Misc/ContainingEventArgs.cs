/*
 * Wraps one value of type T as event arguments, with a matching handler delegate; the value is set
 * once, in the constructor.
 */
using System;

namespace DRAREREX.Misc
{
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);

    public class ContainingEventArgs<T> : EventArgs
    {
        public ContainingEventArgs(T data) 
        {
            Data = data;
        }

        /// <summary>
        /// The private setter means only this class can assign it.
        /// </summary>
        public T Data { get; private set; }

        public override string ToString()
        {
            // Null data gives an empty string.
            return Data == null ? string.Empty : Data.ToString();
        }
    }
}
