using System;

namespace ForwardCommon.StreamProcessor
{
    /// <summary>
    /// Интерфейс разделителя потока байт.
    /// Больше всего подходят классы, разделяющие блоки, произвольного размера.
    /// </summary>
    interface IByteStreamSplitter
    {
        /// <summary>Добавляет новые данные из потока.</summary>
        /// <param name="bytes">Разбираемые байты</param>
        void AddBytes(byte[] bytes);

        /// <summary>Событие готовности данных</summary>
        event EventHandler<DataReadyArgs> OnDataReady;
    }
}
