/*
 * Lets a component raise an event carrying an exception to subscribers.
 */
namespace DRAREREX.Misc
{
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);

    public interface IErrorReporter
    {
        event ContainingEventHandler<System.Exception> OnError;
    }
}
