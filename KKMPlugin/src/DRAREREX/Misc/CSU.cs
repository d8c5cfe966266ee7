using System;
using System.Linq;
using System.ComponentModel;

namespace DRAREREX.Misc
{
    /// <summary>
    /// Event data that contains data.
    /// </summary>
    public class ContainingEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Public constructor.
        /// </summary>
        public ContainingEventArgs(T data)
        {
            Data = data;
        }


        /// <summary>
        /// Data associated (containing) with event.
        /// </summary>
        public T Data { get; private set; }


        /// <summary>
        /// String description for data.
        /// </summary>
        public override string ToString() { return Data == null ? string.Empty : Data.ToString(); }
    }


    /// <summary>
    /// Call/Signal utils.
    /// </summary>
    public static class CSU
    {
        #region Calling delegates

        /// <summary>
        /// Calls event handler.
        /// </summary>
        public static void Call(object sender, EventHandler handler)
        {
            Call(sender, handler, EventArgs.Empty);
        }

        /// <summary>
        /// Calls event handler.
        /// </summary>
        public static void Call(object sender, EventHandler handler, EventArgs argument)
        {
            // Each Call overload works on its own copy of the handler, so a subscriber removed by
            // another thread after this check cannot make the invocation throw.
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>
        /// Calls event handler.
        /// </summary>
        public static void Call<T>(object sender, EventHandler<T> handler, T argument)
            where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>
        /// Calls event handler.
        /// </summary>
        public static void Call<T>(object sender, ContainingEventHandler<T> handler, T argument)
        {
            if (handler != null)
            {
                // A new ContainingEventArgs is created only when someone is subscribed, so there
                // is no allocation when the handler is null.
                handler(sender, new ContainingEventArgs<T>(argument));
            }
        }

        #endregion

        #region Asynchronously calling delegates

        /// <summary>
        /// Begin invoke of <b>del</b> delegate.
        /// <b>del</b> can also implement <c>ISynchronizeInvoke</c> and (if <c>InvokeRequired == true</c>) it will be invoked 
        /// in <c>ISynchronizeInvoke.BeginInvoke</c> call.
        /// </summary>
        /// <param name="del">Delegate to call.</param>
        /// <param name="param">Delegate argument.</param>
        public static void BeginInvoke<T>(Action<T> del, T param)
        {
            // With no synchronizer given, the target of del is checked instead.
            BeginInvoke(null, del, param);
        }

        /// <summary>
        /// Begin invoke of <b>del</b>.
        /// </summary>
        /// <param name="del">Delegate to call.</param>
        public static void BeginInvoke(Action del)
        {
            DoBeginInvoke(null, del, null);
        }

        /// <summary>
        /// Begin invoke of <b>del</b>.
        /// </summary>
        /// <param name="synchronize">Object, that implements <c>ISynchronizeInvoke</c> interface.</param>
        /// <param name="del">Delegate to call from <c>ISynchronizeInvoke.BeginInvoke</c> method.</param>
        public static void BeginInvoke(ISynchronizeInvoke synchronize, Action del)
        {
            DoBeginInvoke(synchronize, del, null);
        }

        /// <summary>
        /// Begin invoke of <b>del</b> delegate.
        /// <b>del</b> can also implement <c>ISynchronizeInvoke</c> and (if <c>InvokeRequired == true</c>) it will be invoked 
        /// in <c>ISynchronizeInvoke.BeginInvoke</c> call.
        /// </summary>
        /// <param name="del">Delegate to call.</param>
        /// <param name="param">Delegate argument.</param>
        public static void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param)
        {
            DoBeginInvoke(synchronize, del, new object[] { param });
        }

        /// <summary>
        /// Begin invoke <b>del</b>.
        /// </summary>
        /// <param name="synchronize">Object that implements <c>ISynchronizeInvoke</c> interface.</param>
        /// <param name="del">Delegate to call from <c>ISynchronizeInvoke.BeginInvoke</c> method.</param>
        /// <param name="param1">First delegate argument.</param>
        /// <param name="param2">Second delegate argument.</param>
        public static void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2)
        {
            DoBeginInvoke(synchronize, del, new object[] { param1, param2 });
        }

        /// <summary>
        /// Use <c>ISynchronizeInvoke</c> (if valid) for calling  specified delegate with specified params.
        /// </summary>
        /// <param name="synchronize">TRY TO USE! Object that implements <c>ISynchronizeInvoke</c> interface. Can be null.</param>
        /// <param name="del">Delegate to call.</param>
        /// <param name="args">Delegate invoke arguments.</param>
        public static void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, object[] args)
        {
            if (del != null)
            {
                if (synchronize == null)
                {
                    // When no synchronizer is given, the delegate's own target object is tried, so
                    // a handler that is a method of a form or control is marshalled to that
                    // control's thread automatically. Static methods have a null target and are
                    // invoked directly.
                    synchronize = del.Target as ISynchronizeInvoke;
                }

                // Marshalling happens only when the target reports it is on another thread;
                // otherwise the delegate runs synchronously on the caller's thread, so
                // "BeginInvoke" does not always mean asynchronous.
                if (synchronize != null && synchronize.InvokeRequired)
                {
                    // The result of BeginInvoke is discarded, so exceptions raised on the target
                    // thread are never observed here.
                    synchronize.BeginInvoke(del, args);
                }
                else
                {
                    // DynamicInvoke wraps exceptions thrown by the delegate in
                    // TargetInvocationException, unlike the direct calls in the Call overloads.
                    del.DynamicInvoke(args);
                }
            }
        }

        #endregion
    }
}
