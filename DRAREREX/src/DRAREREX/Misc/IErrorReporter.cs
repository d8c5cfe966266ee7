/*
 * Lets a component report exceptions through an OnError event typed by Exception.
 */
using System;

namespace DRAREREX.Misc
{
    public interface IErrorReporter
    {
        event ContainingEventHandler<Exception> OnError;
    }
}
