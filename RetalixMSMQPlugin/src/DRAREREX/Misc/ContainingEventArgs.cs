/*
 * Event arguments carrying one value of any type; ToString gives the value's text, or empty for
 * null.
 */
using System;

namespace DRAREREX.Misc
{
    public class ContainingEventArgs<T> : EventArgs
    {
        public ContainingEventArgs(T data) 
        {
            Data = data;
        }

        public T Data { get; private set; }

        public override string ToString()
        {
            return Data == null ? string.Empty : Data.ToString();
        }

    }
}
