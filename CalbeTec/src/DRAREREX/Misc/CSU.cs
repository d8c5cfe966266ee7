/*
 * Helpers that raise events only when a handler is attached, and that dispatch delegates onto a
 * synchronizing object's thread when needed. The Call overloads run on the caller's thread, and
 * every BeginInvoke overload funnels into DoBeginInvoke.
 */
using System;
using System.ComponentModel;

namespace DRAREREX.Misc
{
    public static class CSU
    {
        public static void Call(object sender, EventHandler handler)
        {
            Call(sender, handler, EventArgs.Empty);
        }

        public static void Call(object sender, EventHandler handler, EventArgs argument)
        {
            if (handler != null)
                handler(sender, argument);
        }

        public static void Call<T>(object sender, EventHandler<T> handler, T argument)
            where T : EventArgs
        {
            if (handler != null)
                handler(sender, argument);
        }

        /// <summary>
        /// Wraps the raw value in a ContainingEventArgs, so callers can raise such events without
        /// building the arguments themselves.
        /// </summary>
        public static void Call<T>(object sender, ContainingEventHandler<T> handler, T argument)
        {
            if (handler != null)
                handler(sender, new ContainingEventArgs<T>(argument));
        }

        public static void BeginInvoke<T>(Action<T> del, T param)
        {
            BeginInvoke(null, del, param);
        }

        public static void BeginInvoke(Action del)
        {
            DoBeginInvoke(null, del, null);
        }

        public static void BeginInvoke(ISynchronizeInvoke synchronize, Action del)
        {
            DoBeginInvoke(synchronize, del, null);
        }

        public static void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param)
        {
            DoBeginInvoke(synchronize, del, new object[] { param });
        }

        public static void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2)
        {
            DoBeginInvoke(synchronize, del, new object[] { param1, param2 });
        }

        /// <summary>
        /// With no synchronizer given, the delegate's own target is tried. The call is queued only
        /// when InvokeRequired is true; otherwise DynamicInvoke runs it at once on the current
        /// thread, so it may finish before this returns. A null delegate is ignored.
        /// </summary>
        public static void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, object[] args)
        {
            if (del != null)
            {
                if (synchronize == null)
                    synchronize = del.Target as ISynchronizeInvoke;

                if (synchronize != null && synchronize.InvokeRequired)
                    synchronize.BeginInvoke(del, args);
                else
                    del.DynamicInvoke(args);
            }
        }
    }
}
