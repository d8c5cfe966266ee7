/*
 * Raises events only when a handler is attached, and runs delegates on the thread that owns an
 * ISynchronizeInvoke when that thread is required. The Call overloads add a null check around a
 * direct invocation, and the ContainingEventHandler overload wraps a plain value in
 * ContainingEventArgs. The BeginInvoke overloads pack their arguments into an object array in
 * parameter order and pass it to DoBeginInvoke.
 */
namespace DRAREREX.Misc {

   using System;
   using System.ComponentModel;

   public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);

   public class ContainingEventArgs<T> : EventArgs {
      public ContainingEventArgs(T data) {
         this.Data = data;
      }

      public T Data { get; private set; }

      public override string ToString() {
         // Null data gives an empty string rather than throwing.
         return Data == null ? string.Empty : Data.ToString();
      }
   }

   public static class CSU {

      public static void Call(object sender, EventHandler handler) {
         Call(sender, handler, EventArgs.Empty);
      }


      public static void Call(object sender, EventHandler handler, EventArgs argument) {
         if (handler != null) {
            handler(sender, argument);
         }
      }


      public static void Call<T>(object sender, EventHandler<T> handler, T argument)
         where T : EventArgs {

         if (handler != null) {
            handler(sender, argument);
         }
      }


      public static void Call<T>(object sender, ContainingEventHandler<T> handler, T argument) {

         if (handler != null) {
            handler(sender, new ContainingEventArgs<T>(argument));
         }
      }

      public static void BeginInvoke<T>(Action<T> del, T param) {
         // A null synchronizer makes DoBeginInvoke try the delegate's own target instead.
         BeginInvoke<T>(null, del, param);
      }

      public static void BeginInvoke(Action del) {
         DoBeginInvoke(null, del, null);
      }

      public static void BeginInvoke(ISynchronizeInvoke synchronize, Action del) {
         DoBeginInvoke(synchronize, del, null);
      }

      public static void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param) {
         // The array order must match the delegate's parameter order, because DynamicInvoke binds
         // arguments by position.
         DoBeginInvoke(synchronize, del, new object[] { param });
      }

      public static void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2) {
         DoBeginInvoke(synchronize, del, new object[] { param1, param2 });
      }

      public static void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, object[] args) {

         if (del != null) {

            if (synchronize == null) {
               // With no synchronizer given, the delegate's target is used when it implements
               // ISynchronizeInvoke, as a control does.
               synchronize = del.Target as ISynchronizeInvoke;
            }

            if (synchronize != null && synchronize.InvokeRequired) {
               // Queues the call on the owning thread and returns without waiting for it to run.
               synchronize.BeginInvoke(del, args);
            }
            else {
               // Runs at once on the calling thread, so any exception from the delegate reaches
               // the caller.
               del.DynamicInvoke(args);
            }
         }
      }
   }
}
