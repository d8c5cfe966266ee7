/*
 * Handler signature for events whose argument is a ContainingEventArgs<T>.
 */
namespace DRAREREX.Misc
{
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);
}
