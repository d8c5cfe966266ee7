using System;

namespace DRAREREX.Misc
{
    /// <summary>Интерфейс для репортирования об ошибках с любых подключаемых плагинов.</summary>
    public interface IErrorReporter
    {
        /// <summary>Событие, возникающее при ошибке валидации</summary>
        event ContainingEventHandler<Exception> OnError;
    }
}
