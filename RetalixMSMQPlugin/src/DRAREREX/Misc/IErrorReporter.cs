/*
 * Contract for objects that raise OnError, with the exception wrapped in ContainingEventArgs.
 */
using System;

namespace DRAREREX.Misc
{
    public interface IErrorReporter
    {
        event ContainingEventHandler<Exception> OnError;
    }
}
