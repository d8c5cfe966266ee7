using System;
using System.ComponentModel;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Messages call helper class.
	/// </summary>
	public static class CSU
	{
		#region "EventHandler" Calls

		/// <summary>
		/// Calls an event.
		/// </summary>
		/// <param name="sender">Sender reference.</param>
		/// <param name="handler">EventHandler reference.</param>
		public static void Call(object sender, EventHandler handler)
		{
			Call(sender, handler, EventArgs.Empty);
		}

		/// <summary>
		/// Calls an event with arguments.
		/// </summary>
		/// <param name="sender">Sender reference.</param>
		/// <param name="handler">EventHandler reference.</param>
		/// <param name="argument">EventHandler arguments.</param>
		public static void Call(object sender, EventHandler handler, EventArgs argument)
		{
			// Copying the handler into a parameter means a concurrent unsubscribe cannot null it
			// between the check and the call.
			if (handler != null)
			{
				handler(sender, argument);
			}
		}

		/// <summary>
		/// Calls an strong-typed event.
		/// </summary>
		/// <typeparam name="T">The underlying type of EventHandler.</typeparam>
		/// <param name="sender">Sender reference.</param>
		/// <param name="handler">EventHandler reference.</param>
		/// <param name="argument">EventHandler arguments.</param>
		public static void Call<T>(object sender, EventHandler<T> handler, T argument)
			where T : EventArgs
		{
			if (handler != null)
			{
				handler(sender, argument);
			}
		}

		/// <summary>
		/// Calls an strong-typed event (containing approach).
		/// </summary>
		/// <typeparam name="T">The underlying type of EventHandler.</typeparam>
		/// <param name="sender">Sender reference.</param>
		/// <param name="handler">EventHandler reference.</param>
		/// <param name="argument">EventHandler arguments.</param>
		public static void Call<T>(object sender, ContainingEventHandler<T> handler, T argument)
		{
			if (handler != null)
			{
				// The value is wrapped in a new ContainingEventArgs on every call, so each handler
				// invocation gets its own argument object.
				handler(sender, new ContainingEventArgs<T>(argument));
			}
		}

		#endregion
		
		#region "BeginInvoke" Calls

		/// <summary>
		/// Invokes delegate with single parameter.
		/// </summary>
		/// <typeparam name="T">First parameter type.</typeparam>
		/// <param name="del">Delegate reference.</param>
		/// <param name="param">First parameter.</param>
		public static void BeginInvoke<T>(Action<T> del, T param)
		{
			// Passing null as the synchronizer makes the delegate's target the only source of
			// marshalling.
			BeginInvoke(null, del, param);
		}

		/// <summary>
		/// Invokes delegate without parameters.
		/// </summary>
		/// <param name="del">Delegate reference.</param>
		public static void BeginInvoke(Action del)
		{
			DoBeginInvoke(null, del, null);
		}

		/// <summary>
		/// Invokes delegate without parameters.
		/// </summary>
		/// <param name="synchronize">Synchronization object.</param>
		/// <param name="del">Delegate reference.</param>
		public static void BeginInvoke(ISynchronizeInvoke synchronize, Action del)
		{
			DoBeginInvoke(synchronize, del, null);
		}

		/// <summary>
		/// Invokes delegate with single parameter.
		/// </summary>
		/// <typeparam name="T">First parameter type.</typeparam>
		/// <param name="synchronize">Synchronization object.</param>
		/// <param name="del">Delegate reference.</param>
		/// <param name="param">First parameter.</param>
		public static void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param)
		{
			// The parameter is boxed into an object array so that DoBeginInvoke can pass it
			// through BeginInvoke or DynamicInvoke.
			DoBeginInvoke(synchronize, del, new object[] { param });
		}

		/// <summary>
		/// Invokes delegate with two parameters.
		/// </summary>
		/// <typeparam name="T1">First parameter type.</typeparam>
		/// <typeparam name="T2">Second parameter type.</typeparam>
		/// <param name="synchronize">Synchronization object.</param>
		/// <param name="del">Delegate reference.</param>
		/// <param name="param1">First parameter.</param>
		/// <param name="param2">Second parameter.</param>
		public static void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2)
		{
			DoBeginInvoke(synchronize, del, new object[] { param1, param2 });
		}

		/// <summary>
		/// Common invocation routine.
		/// </summary>
		/// <param name="synchronize">Synchronization object.</param>
		/// <param name="del">Delegate reference.</param>
		/// <param name="args">Delegate arguments.</param>
		public static void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, object[] args)
		{
			// A null delegate is silently ignored, matching the null checks in the Call overloads.
			if (del != null)
			{
				// check implicite synchronization
				if (synchronize == null)
				{
					// With no explicit synchronizer, a handler whose target is a control or other
					// ISynchronizeInvoke gets marshalled to its thread.
					synchronize = del.Target as ISynchronizeInvoke;
				}

				// check explicite invocation
				if (synchronize != null && synchronize.InvokeRequired)
				{
					// Returns at once without waiting; any exception from the delegate surfaces on
					// the target thread, not here.
					synchronize.BeginInvoke(del, args);
					return;
				}

				// invoke straight
				del.DynamicInvoke(args);
			}
		}

		#endregion
	}
}
