using System;
using System.ComponentModel;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Вспомогательные функции для обработки многопоточных событий
	/// </summary>
	public static class CSU
	{
		/// <summary>
		/// Вызвать событие для не многопоточного приемника с параметром
		/// <seealso cref="EventArgs.Empty"/>
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="handler">Событие или null, если еще не привязан ни один приемник</param>
		public static void Call( object sender, EventHandler handler )
		{ Call(sender, handler, EventArgs.Empty); }
		
		/// <summary>
		/// Вызвать событие для не многопоточного приемника
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="handler">Событие или null, если еще не привязан ни один приемник</param>
		/// <param name="argument">Параметр передачи события</param>
		public static void Call( object sender, EventHandler handler, EventArgs argument )
		{
			// A null handler means no subscribers and the call does nothing.
			if( handler != null )
				handler(sender, argument);
		}

		/// <summary>
		/// Вызвать событие для не многопоточного приемника
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="handler">Событие или null, если еще не привязан ни один приемник</param>
		/// <param name="argument">Параметр передачи события</param>
		public static void Call<T>( object sender, EventHandler<T> handler, T argument ) where T : EventArgs
		{
			if( handler != null )
				handler(sender, argument);
		}
		
		/// <summary>
		/// Вызвать событие для не многопоточного приемника
		/// </summary>
		/// <param name="sender">Источник события</param>
		/// <param name="handler">Событие или null, если еще не привязан ни один приемник</param>
		/// <param name="argument">Параметр передачи события</param>
		public static void Call<T>( object sender, ContainingEventHandler<T> handler, T argument )
		{
			// Wraps the bare value in ContainingEventArgs so callers pass only the data.
			if( handler != null )
				handler(sender, new ContainingEventArgs<T>(argument));
		}

		/// <summary>
		/// Вызвать делегат асинхронно с типом параметра
		/// </summary>
		/// <typeparam name="T">Тип параметра</typeparam>
		/// <param name="del">Делегат с одним параметром</param>
		/// <param name="param">Параметр</param>
		public static void BeginInvoke<T>( Action<T> del, T param )
		{
			// Passing null lets DoBeginInvoke look for a synchronizing object on the delegate
			// target.
			BeginInvoke(null, del, param);
		}
		
		/// <summary>
		/// Вызвать делегат асинхронно
		/// </summary>
		/// <param name="del">Делегат с одним параметром</param>
		public static void BeginInvoke( Action del )
		{
			// With no synchronizing object and no target implementing ISynchronizeInvoke, the
			// delegate runs at once on the calling thread.
			DoBeginInvoke(null, del, null);
		}

		/// <summary>
		/// Вызвать делегат асинхронно
		/// </summary>
		/// <param name="synchronize">Объект синхронизации</param>
		/// <param name="del">Делегат</param>
		public static void BeginInvoke( ISynchronizeInvoke synchronize, Action del )
		{
			DoBeginInvoke(synchronize, del, null);
		}

		/// <summary>
		/// Вызвать делегат асинхронно с типом параметра
		/// </summary>
		/// <typeparam name="T">Первый тип параметра</typeparam>
		/// <param name="synchronize">Объект синхронизации</param>
		/// <param name="del">Делегат</param>
		/// <param name="param">Параметр</param>
		public static void BeginInvoke<T>( ISynchronizeInvoke synchronize, Action<T> del, T param )
		{
			DoBeginInvoke(synchronize, del, new object[]{param});
		}
		
		/// <summary>
		/// Вызвать делегат асинхронно с типом параметра
		/// </summary>
		/// <typeparam name="T1">Первый тип параметра</typeparam>
		/// <typeparam name="T2">Второй тип параметра</typeparam>
		/// <param name="synchronize">Объект синхронизации</param>
		/// <param name="del">Делегат</param>
		/// <param name="param1">Первый параметр</param>
		/// <param name="param2">Второй параметр</param>
		public static void BeginInvoke<T1,T2>( ISynchronizeInvoke synchronize, Action<T1,T2> del, T1 param1, T2 param2 )
		{
			DoBeginInvoke(synchronize, del, new object[]{param1, param2});
		}
		
		/// <summary>
		/// Вызвать делегат асинхронно
		/// </summary>
		/// <param name="synchronize">Объект синхронизации</param>
		/// <param name="del">Делегат</param>
		/// <param name="args">Параметры</param>
		public static void DoBeginInvoke( ISynchronizeInvoke synchronize, Delegate del, object[] args )
		{
			if( del != null ) {
				// Falls back to the delegate target, so handlers on a form or control are
				// marshalled to its thread.
				if( synchronize == null )
					synchronize = del.Target as ISynchronizeInvoke;
					
				// Only marshals when the target reports a different thread; otherwise it runs
				// synchronously here.
				if( synchronize != null && synchronize.InvokeRequired ) {
					synchronize.BeginInvoke(del, args);
				} else {
					// DynamicInvoke wraps exceptions from the delegate in
					// TargetInvocationException.
					del.DynamicInvoke(args);
				}
			}
		}
	}
}
