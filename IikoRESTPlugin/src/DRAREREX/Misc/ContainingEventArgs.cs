/*
 * Wraps one value of any type as event arguments; ToString returns empty text for null.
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
