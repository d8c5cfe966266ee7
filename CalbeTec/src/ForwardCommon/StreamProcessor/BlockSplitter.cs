/*
 * Cuts delimited blocks out of a byte stream that arrives in arbitrary chunks. Every byte is fed
 * to two pattern finders, one for the start marker and one for the end. Bytes from a start match
 * through the end match are handed out as a fresh array via OnDataReady.
 */
using System;
using System.Collections.Generic;

namespace ForwardCommon.StreamProcessor
{
    internal class BlockSplitter : IByteStreamSplitter
    {

        public BlockSplitter(byte[] startBlock, byte[] endBlock)
        {
            _startFinder.Set(startBlock);
            _endFinder.Set(endBlock);
        }

        public void AddBytes(byte[] bytes)
        {
            if (bytes != null)
                foreach (byte b in bytes)
                    addByte(b);
        }

        public event EventHandler<DataReadyArgs> OnDataReady;

        private void addByte(byte b)
        {
            // The byte is stored before the finders run, so the last byte of an end marker is
            // already buffered when the block is emitted.
            if (_writing)
                _buffer.Add(b);

            bool startFound = _startFinder.Find(b);
            bool endFound = _endFinder.Find(b);

            if (startFound)
            {
                _writing = true;
                // A new start marker restarts collection and drops any unfinished block. The
                // buffer is seeded with the whole marker because its earlier bytes arrived before
                // writing began.
                _buffer.Clear();
                _buffer.AddRange(_startFinder.GetPattern());
            }

            if (endFound)
            {
                _writing = false;
                if (OnDataReady != null)
                {
                    int blocksize = _buffer.Count;
                    if (blocksize > 0)
                    {
                        byte[] block = new byte[blocksize];
                        _buffer.CopyTo(0, block, 0, blocksize);
                        OnDataReady(this, new DataReadyArgs(block));
                    }
                }                
                _buffer.Clear();
            }
        }

        #region Fields

        bool _writing = false;
        CPatStr _startFinder = new CPatStr();
        CPatStr _endFinder = new CPatStr();
        List<byte> _buffer = new List<byte>();

        #endregion
    }
}
