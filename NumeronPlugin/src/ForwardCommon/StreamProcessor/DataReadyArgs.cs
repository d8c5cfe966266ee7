using System;

namespace ForwardCommon.StreamProcessor
{
    /// <summary>Параметры готовности исходных данных</summary>
    class DataReadyArgs : EventArgs
    {
        /// <summary>Конструктор</summary>
        /// <param name="data">Данные, полученные из потока байт.</param>
        public DataReadyArgs(byte[] data)
        {
            // The array is stored without copying. BlockSplitter builds a new array for every
            // block it raises.
            _data = data;
        }

        /// <summary>Данные, полученные из потока.</summary>
        public byte[] Data
        {
            get { return _data; }
        }

        /// <summary>Данные, полученные из потока.</summary>
        private byte[] _data;
    }
}
