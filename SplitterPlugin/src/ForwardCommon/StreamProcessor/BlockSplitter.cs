/*
 * Cuts a byte stream into blocks that run from a start marker through the next end marker, and
 * raises OnDataReady with each block's bytes. AddBytes may receive the stream in any chunking. Two
 * CPatStr matchers watch every byte, while _writing and _buffer carry a partial block across
 * calls.
 */
using System.Collections.Generic;

namespace ForwardCommon.StreamProcessor
{
    internal class BlockSplitter : IByteStreamSplitter
    {
        #region Private variables
        private CPatStr _startFinder = new CPatStr();
        private CPatStr _endFinder = new CPatStr();
        private List<byte> _buffer = new List<byte>();
        private bool _writing = false;
        #endregion

        public BlockSplitter(byte[] startBlock, byte[] endBlock)
        {
            _startFinder.Set(startBlock);
            _endFinder.Set(endBlock);
        }

        #region IByteStreamSplitter Members

        public void AddBytes(byte[] bytes)
        {
            if(bytes != null)
                foreach (byte b in bytes)
                {
                    addByte(b);
                }
        }

        public event System.EventHandler<DataReadyArgs> OnDataReady;
        #endregion

        private void addByte(byte b)
        {
            // Bytes are buffered before the markers are checked, so the last byte of the end
            // marker is kept in the block. With start S and end E, the input xSabE emits SabE.
            if(_writing)
            {
                _buffer.Add(b);
            }

            bool startMatch = _startFinder.Find(b);
            bool endMatch = _endFinder.Find(b);

            // A start marker seen inside a block discards what was buffered and begins a new
            // block.
            if(startMatch)
            {
                _writing = true;
                _buffer.Clear();
                _buffer.AddRange(_startFinder.GetPattern());
            }
            // The buffer is emptied after each end marker, so one seen outside a block fires nothing.
            if(endMatch)
            {
                _writing = false;

                // With no subscriber, the finished block is dropped, because the buffer is cleared
                // below in either case.
                if(OnDataReady != null)
                {
                    var len = _buffer.Count;
                    if (len > 0)
                    {
                        var data = new byte[len];
                        _buffer.CopyTo(0, data, 0, len);
                        OnDataReady(this, new DataReadyArgs(data));
                    }
                }
                _buffer.Clear();
            }
        }
    }
}
