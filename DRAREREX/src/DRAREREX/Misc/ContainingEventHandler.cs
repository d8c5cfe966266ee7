/*
 * Generic event delegate whose arguments are ContainingEventArgs of T.
 */
namespace DRAREREX.Misc
{
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);
}
