/*
 * Event arguments carrying one block's bytes, holding the array passed in.
 */
using System;

namespace ForwardCommon.StreamProcessor
{
    internal class DataReadyArgs : EventArgs
    {
        private byte[] _data;

        public DataReadyArgs(byte[] data) : base() { _data = data; }

        public byte[] Data { get { return _data; } }
    }
}
