using System;

namespace DRAREREX.Misc
{
    /// <summary>Содержимое события</summary>
    /// <typeparam name="T">Тип содержимого</typeparam>
    public class ContainingEventArgs<T> : EventArgs
    {
        /// <summary>Конструктор</summary>
        /// <param name="data">Данные, которыми инициализируется поле.</param>
        public ContainingEventArgs(T data)
        {
            // Data is set only here; the private setter keeps it fixed for the life of the
            // arguments object.
            Data = data;
        }

        /// <summary>Данные</summary>
        public T Data { get; private set; }

        /// <summary>Возвращает строковое представление данных</summary>
        /// <returns>Строковое представление данных</returns>
        public override string ToString()
        {
            return Data == null ? string.Empty : Data.ToString();
        }
    }
}
