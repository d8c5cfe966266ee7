using System.ComponentModel;
using System;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Class for class safe invocation
	/// </summary>
	public static class CSU
    {
		#region Calls
	
		/// <summary>
		/// Class safe invocation for EventHandler
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="handler">The delegate</param>
		public static void Call(object sender, EventHandler handler)
		{
			// Passes the shared EventArgs.Empty, so raising the event allocates nothing.
			Call(sender, handler, EventArgs.Empty);
		}
		
		/// <summary>
		/// Class safe invocation
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="handler">The delegate</param>
		/// <param name="argument">The event argument</param>
		public static void Call(object sender, EventHandler handler, EventArgs argument)
		{
			// The handler arrives as a copied delegate reference, so an unsubscribe on another
			// thread after the call starts cannot null it. A null handler means there are no
			// subscribers and is skipped.
			if(handler != null)
                handler(sender, argument);
		}

        /// <summary>
        /// Class safe invocation
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="handler">The delegate</param>
        /// <param name="argument">The event argument</param>
        public static void Call<T>(object sender, EventHandler<T> handler, T argument) where T : EventArgs
        {
            if (handler != null)
                handler(sender, argument);
        }
        
        /// <summary>
        /// Class safe invocation
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="handler">The delegate</param>
        /// <param name="argument">The event argument</param>
        public static void Call<T>(object sender, ContainingEventHandler<T> handler, T argument)
        {
            // A new ContainingEventArgs wraps the argument on each call, and all handlers of a
            // multicast delegate share that one instance.
            if (handler != null)
                handler(sender, new ContainingEventArgs<T>(argument));
        }
        #endregion Calls
        
        #region BeginInvoke
        
        public static void BeginInvoke<T>(Action<T> del, T param)
        {
            BeginInvoke<T>(null, del, param);
        }
    
        public static void BeginInvoke(Action del)
        {
            // The null literal binds as the whole args array, which DynamicInvoke accepts for a
            // parameterless delegate.
            DoBeginInvoke(null, del, null);
        }

        public static void BeginInvoke(ISynchronizeInvoke synchronize, Action del)
        {
            DoBeginInvoke(synchronize, del, null);
        }
    
        public static void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param)
        {
            // param is wrapped in a one-element array even when null, so the delegate still
            // receives one argument.
            DoBeginInvoke(synchronize, del, param);
        }

        public static void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2)
        {
            DoBeginInvoke(synchronize, del, param1, param2);
        }

        /// <summary>
        /// With no synchronize object, the delegate's Target is used if it implements
        /// ISynchronizeInvoke. When no marshaling is needed, the delegate runs synchronously on the
        /// calling thread, and DynamicInvoke wraps its exceptions in TargetInvocationException.
        /// </summary>
        public static void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, params object[] args)
        {
            if(del != null)
            {
                if(synchronize == null)
                    synchronize = del.Target as ISynchronizeInvoke;
                if (synchronize != null && synchronize.InvokeRequired)
                    synchronize.BeginInvoke(del, args);
                else
                    del.DynamicInvoke(args);
            }
        }    

        #endregion BeginInvoke
    }
}
