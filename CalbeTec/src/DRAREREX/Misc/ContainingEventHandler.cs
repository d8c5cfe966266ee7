/*
 * Delegate type for events whose arguments wrap a single value of T.
 */
namespace DRAREREX.Misc
{
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);
}
