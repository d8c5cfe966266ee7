using System;

namespace DRAREREX.Misc
{
    /// <summary>
    /// Type of event handler for event with one data argument (<b>ContainingEventArgs</b>).
    /// </summary>
    /// <typeparam name="T">Type of data argument.</typeparam>
    /// <param name="sender"><b>Sender</b> that raised event.</param>
    /// <param name="e">Event data argument.</param>
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);
}
