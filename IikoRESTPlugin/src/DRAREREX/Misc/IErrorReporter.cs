/*
 * Lets an object report errors as events that carry the exception itself.
 */
using System;

namespace DRAREREX.Misc
{
	public delegate void ContainingEventHandler<T>( object sender, ContainingEventArgs<T> e );

	public interface IErrorReporter
	{
		event ContainingEventHandler<Exception> OnError;
	}
}
