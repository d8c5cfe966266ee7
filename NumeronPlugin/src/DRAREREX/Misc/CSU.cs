using System;
using System.ComponentModel;

namespace DRAREREX.Misc
{
    /// <summary>Статический класс CallSafetyUtil, содержащий методы безопасного вызова событий</summary>
    static public class CSU
    {
        #region Call

        /// <summary>Позволяет безопасно вызвать событие, определяющееся как <b>EventHandler</b></summary>
        /// <param name="sender">Отправитель, который отправляет событие.</param> 
        /// <param name="handler">Событие</param>
        static public void Call(object sender, EventHandler handler)
        {
            // EventArgs.Empty is passed instead of null, so handlers can read the argument without
            // a null check.
            Call(sender, handler, EventArgs.Empty);
        }

        /// <summary>Позволяет безопасно вызвать событие, определяющееся как <b>EventHandler</b></summary>
        /// <param name="sender">Отправитель, который отправляет событие.</param> 
        /// <param name="handler">Событие</param>
        /// <param name="argument">Аргумент, который передается в качестве входного параметра в метод</param>
        static public void Call(object sender, EventHandler handler, EventArgs argument)
        {
            // The handler arrives as a parameter, so the caller's event is read once. A subscriber
            // leaving between this check and the call cannot make it null here.
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>Позволяет безопасно вызвать событие, определяющееся как <b>EventHandler&lt;typeparam name="T"/></b></summary>
        /// <typeparam name="T">Определяет тип EventHandler. Например, <b>EventHandler&lt;typeparam name="T"/></b></typeparam>
        /// <param name="sender">Отправитель, который отправляет событие.</param> 
        /// <param name="handler">Событие</param> 
        /// <param name="argument">Аргумент, который передается в качестве входного параметра в метод</param> 
        static public void Call<T>(object sender, EventHandler<T> handler, T argument) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>Позволяет безопасно вызвать событие, определяющееся как <b>ContainingEventHandler&lt;typeparam name="T"/></b></summary>
        /// <typeparam name="T">Определяет тип ContainingEventHandler. Например, <b>ContainingEventHandler&lt;typeparam name="T"/></b></typeparam>
        /// <param name="sender">Отправитель, который отправляет событие.</param>
        /// <param name="handler">Событие</param>
        /// <param name="argument">Аргумент, который передается в качестве входного параметра в метод</param>
        static public void Call<T>(object sender, ContainingEventHandler<T> handler, T argument)
        {
            // The wrapper is built only when a handler exists, so an event without subscribers
            // allocates nothing.
            if (handler != null)
            {
                handler(sender, new ContainingEventArgs<T>(argument));
            }
        }

        #endregion

        #region BeginInvoke

        /// <summary>Инициализирует асинхронный вызов делегата.</summary>
        /// <param name="del">Делегат, информация по которому будет заполняться.</param>
        /// <param name="param">Параметр, который будет передаваться в качестве входного параметра в асинхронный вызов.</param>
        static public void BeginInvoke<T>(Action<T> del, T param)
        {
            // Resolves to the ISynchronizeInvoke overload with a null target, so the synchronizing
            // object is taken from the delegate's Target.
            BeginInvoke(null, del, param);
        }

        /// <summary>Выполняет переданный аргументом метод в потоке объекта синхронизации</summary>
        /// <param name="del">Делегат, информация по которому будет заполняться.</param>
        static public void BeginInvoke(Action del)
        {
            // No argument array is passed, so the delegate must take no parameters.
            DoBeginInvoke(null, del, null);
        }

        /// <summary>Выполняет переданный аргументом метод в потоке объекта синхронизации</summary>
        /// <param name="synchronize">Элемент-представитель, по которому идёт синхронизация </param>
        /// <param name="del">Делегат, информация по которому будет заполняться.</param>
        static public void BeginInvoke(ISynchronizeInvoke synchronize, Action del)
        {
            DoBeginInvoke(synchronize, del, null);
        }

        /// <summary>Инициализирует асинхронный вызов делегата.</summary>
        /// <param name="synchronize">Элемент-представитель, по которому идёт синхронизация </param>
        /// <param name="del">Делегат, информация по которому будет заполняться.</param>
        /// <param name="param">Параметр, который будет передаваться в качестве входного параметра в асинхронный вызов.</param>
        static public void BeginInvoke<T>(ISynchronizeInvoke synchronize, Action<T> del, T param)
        {
            // Arguments go into an object array because ISynchronizeInvoke.BeginInvoke and
            // DynamicInvoke are untyped. Their count and order must match the delegate's
            // signature.
            DoBeginInvoke(synchronize, del, new object[] { param });
        }

        /// <summary>Инициализирует асинхронный вызов делегата.</summary>
        /// <param name="synchronize">Элемент-представитель, по которому идёт синхронизация </param>
        /// <param name="del">Делегат, информация по которому будет заполняться.</param>
        /// <param name="param1">Параметр, который будет передаваться в качестве первого входного параметра в асинхронный вызов.</param>
        /// <param name="param2">Параметр, который будет передаваться в качестве второго входного параметра в асинхронный вызов.</param>
        static public void BeginInvoke<T1, T2>(ISynchronizeInvoke synchronize, Action<T1, T2> del, T1 param1, T2 param2)
        {
            DoBeginInvoke(synchronize, del, new object[] { param1, param2 });
        }

        /// <summary>Выполняет переданный делегат</summary>
        /// <param name="synchronize">Элемент-представитель, по которому идёт синхронизация </param>
        /// <param name="del">Делегат, информация по которому будет заполняться.</param>
        /// <param name="args">Список параметров, передаваемых делегату</param>
        static public void DoBeginInvoke(ISynchronizeInvoke synchronize, Delegate del, object[] args)
        {
            // A null delegate is ignored without any error.
            if (del != null)
            {
                //Если не передали в качестве параметра объект синхронизации, то пытаемся получить его из делегата.
                if (synchronize == null)
                {
                    //Если делегат связан с Объектом элемента, реализующего ISynchronizeInvoke,то соединяем его с синхронизированным объектом.
                    synchronize = del.Target as ISynchronizeInvoke;
                }

                // Если требуется переход в поток объекта синхронизации, то делаем асинхронный вызов в этом потоке.
                if (synchronize != null && synchronize.InvokeRequired)
                {
                    // Queued to the synchronizing object's thread and not awaited. Otherwise the
                    // delegate runs synchronously on the calling thread, and DynamicInvoke wraps
                    // any exception it throws in TargetInvocationException.
                    synchronize.BeginInvoke(del, args);
                }
                else
                {
                    // Иначе выполняем в текущем потоке.
                    del.DynamicInvoke(args);
                }
            }
        }

        #endregion
    }
}
