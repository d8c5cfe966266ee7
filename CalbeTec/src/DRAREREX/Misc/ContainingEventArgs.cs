/*
 * Event arguments carrying one value that is set at construction; ToString yields an empty string
 * when that value is null.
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
