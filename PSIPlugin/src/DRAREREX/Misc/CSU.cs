using System;
using System.ComponentModel;

namespace DRAREREX.Misc
{
    /// <summary>
    /// БЕЗОПАСНЫЙ ВЫЗОВ ПРОИЗВОЛЬНОГО ДЕЛЕГАТА
    /// </summary>
    public static class CSU
    {
        #region --> Синхронные вызовы <--
        /// <summary>
        /// Делает безопасный синхронный вызов обработчика событий, без параметров
        /// Код: CSU.Call(this, processResponse);
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="handler">Обработчик события</param>
        public static void Call(object sender, EventHandler handler)
        {
            // Passes EventArgs.Empty so handlers never receive a null argument.
            Call(sender, handler, EventArgs.Empty);
        }

        /// <summary>
        /// Делает безопасный синхронный вызов обработчика событий, где параметром выступает объект унаследованный от EventArgs
        /// Код: CSU.Call(this, processResponse, responseArgs);
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="handler">Обработчик события</param>
        /// <param name="argument">Параметр (унаследованный от EventArgs)</param>
        public static void Call(object sender, EventHandler handler, EventArgs argument)
        {
            // A null handler means no subscribers, so the call is silently skipped rather than
            // throwing.
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>
        /// Делает безопасный синхронный вызов обработчика событий, где параметром выступает объект унаследованный от EventArgs
        /// с параметром-делегатом. Código: CSU.Call(this, ResponseReady, responseArgs);
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="sender">Отправитель</param>
        /// <param name="handler">Обработчик события</param>
        /// <param name="argument">Параметр (унаследованный от EventArgs)</param>
        public static void Call<T>(object sender, EventHandler<T> handler, T argument) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>
        /// Делает безопасный синхронный вызов обработчика событий, где параметром выступает объект унаследованный от EventArgs
        /// с параметром-делегатом. Código: CSU.Call(this, ResponseReady, responseArgs);
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="sender">Отправитель</param>
        /// <param name="handler">Обработчик события</param>
        /// <param name="argument">Параметр (унаследованный от EventArgs)</param>
        public static void Call<T>(object sender, ContainingEventHandler<T> handler, T argument)
        {
            if (handler != null)
            {
                // The payload is wrapped in a new ContainingEventArgs on every call, so each
                // handler invocation gets its own wrapper around the same value.
                handler(sender, new ContainingEventArgs<T>(argument));
            }
        }
        #endregion

        #region --> Асинхронные вызовы <--

        /// <summary>
        /// Делает асинхронный вызов переданного метода с указанным параметром
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="del">Делегат-вызываемый метод</param>
        /// <param name="param">Параметр</param>
        public static void BeginInvoke<T>(Action<T> del, T param)
        {
            // With no synchronizer given, DoBeginInvoke falls back to the delegate's target.
            BeginInvoke<T>(null, del, param);
        }

        /// <summary>
        /// Делает асинхронный вызов переданного метода без параметров
        /// </summary>
        /// <param name="del">Делегат-вызываемый метод</param>
        public static void BeginInvoke(Action del)
        {
            // Args is null because an Action takes no parameters; DynamicInvoke accepts null for a
            // parameterless delegate.
            DoBeginInvoke(null, del, null);
        }

        /// <summary>
        /// Делает асинхронный вызов переданного метода без параметров
        /// </summary>
        /// <param name="synchronize">Объект синхронизации</param>
        /// <param name="del">Делегат-вызываемый метод</param>
        public static void BeginInvoke(ISynchronizeInvoke synchronize, Action del)
        {
            DoBeginInvoke(synchronize, del, null);
        }

        /// <summary>
        /// Делает асинхронный вызов переданного метода с указанными параметрами
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="synchronize">Объект синхронизации</param>
        /// <param name="del">Делегат-вызываемый метод</param>
        /// <param name="param">Параметр</param>
        public static void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param)
        {
            // The single parameter is boxed into an object array because both
            // ISynchronizeInvoke.BeginInvoke and DynamicInvoke take untyped arguments.
            DoBeginInvoke(synchronize, del, new object[] { param });
        }

        /// <summary>
        /// Делает асинхронный вызов переданного метода с указанными параметрами
        /// </summary>
        /// <typeparam name="T1">Тип параметра</typeparam>
        /// <typeparam name="T2">Тип параметра</typeparam>
        /// <param name="synchronize">Объект синхронизации</param>
        /// <param name="del">Делегат-вызываемый метод</param>
        /// <param name="param1">Параметр</param>
        /// <param name="param2">Параметр</param>
        public static void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2)
        {
            DoBeginInvoke(synchronize, del, new object[] { param1, param2 });
        }

        /// <summary>
        /// The call is asynchronous only when marshalling is needed. Otherwise the delegate runs
        /// synchronously on the calling thread before this method returns.
        /// </summary>
        public static void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, object[] args)
        {
            //если нечего вызывать, то не вызываем
            if( del == null) return;
            //Если синхронизатор не был предоставлен, он берется из цели вызова делегата
            if( synchronize == null )
            {
                // A delegate bound to a control or other ISynchronizeInvoke target is marshalled
                // to that target's thread. Static delegates and other targets yield null here and
                // run inline.
                synchronize = del.Target as ISynchronizeInvoke;
            }

            // Синхронизация вызова, если требуется
            if (synchronize != null && synchronize.InvokeRequired)
            {
                // The call is queued on the synchronizer's thread and not awaited. Its result and
                // any exception do not reach this caller.
                synchronize.BeginInvoke(del, args);
                return;
            }

            // DynamicInvoke wraps an exception thrown by the delegate in
            // TargetInvocationException, so callers see the wrapper rather than the original type.
            del.DynamicInvoke(args);
        }
        #endregion
    }
}
