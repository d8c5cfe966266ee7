using System;
using System.Collections.Generic;

namespace ForwardCommon.StreamProcessor
{
    /// <summary>Блок разделитель</summary>
    class BlockSplitter : IByteStreamSplitter
    {
        /// <summary>Конструктор</summary>
        /// <param name="startBlock">Ключ начала блока</param>
        /// <param name="endBlock">Ключ конца блока</param>
        public BlockSplitter(byte[] startBlock, byte[] endBlock)
        {
            // Set throws on a null key. An empty key never matches, so no blocks would be
            // produced.
            _startFinder.Set(startBlock);
            _endFinder.Set(endBlock);
        }

        /// <summary>Добавляет новые данные из потока.</summary>
        /// <param name="bytes">Разбираемые байты</param>
        public void AddBytes(byte[] bytes)
        {
            if (bytes != null)
            {
                foreach (var b in bytes)
                {
                    addByte(b);
                }
            }
        }

        /// <summary>Событие готовности данных</summary>
        public event EventHandler<DataReadyArgs> OnDataReady;

        /// <summary>
        /// Поиск ключей в потоке.
        /// Ключом может являться любая последовательность байт.
        /// Может работать с ключами, имеющими повторяющиеся подпоследовательности.
        /// Пример ключа: { 0x1, 0x2, 0x1, 0x3 }
        /// </summary>
        private CPatStr _startFinder = new CPatStr();
        /// <summary>Поиск ключей конца посылки</summary>
        private CPatStr _endFinder = new CPatStr();

        /// <summary>Запущена запись</summary>
        private bool _writing;

        /// <summary>Буфер</summary>
        private List<byte> _buffer = new List<byte>();

        /// <summary>
        /// Добавляет байт в поток.
        /// При нахождении ключа устанавливает начало записи и наоборот.
        /// Данные отсылаются только при получении ключа конца.
        /// Для начала превращения потока в блоки достаточно получить 
        /// сначала ключ начала, а затем ключ конца потока.
        /// </summary>
        /// <param name="b">Входной байт</param>
        private void addByte(byte b)
        {
            // Bytes are stored before the key checks, so the end key's bytes are part of the
            // emitted block.
            if (_writing)
            {
                _buffer.Add(b);
            }

            // On a start key, anything collected so far is dropped and the block restarts with the
            // key itself, because its bytes arrived before writing was on. A second start key
            // inside an open block restarts it.
            if (_startFinder.Find(b))
            {
                _writing = true;
                _buffer.Clear();
                _buffer.AddRange(_startFinder.GetPattern());
            }

            // The end key is tested after the start key, so a byte that completes both leaves
            // writing off.
            if (_endFinder.Find(b))
            {
                _writing = false;
                // With no subscriber the collected block is not delivered.
                if (OnDataReady != null)
                {
                    // The buffer is copied into a new array, so a handler may keep the data while
                    // the buffer is reused.
                    var count = _buffer.Count;

                    if (count > 0)
                    {
                        var dat = new byte[count];
                        _buffer.CopyTo(0, dat, 0, count);
                        OnDataReady(this, new DataReadyArgs(dat));
                    }
                }
                _buffer.Clear();
            }
        }
    }
}
