/*
 * Event arguments carrying one completed block; the array passed in is exposed as is.
 */
using System;

namespace ForwardCommon.StreamProcessor
{
    internal class DataReadyArgs : EventArgs
    {
        private byte[] _data; 

        public DataReadyArgs(byte[] data)
        {
            _data = data;
        }

        public byte[] Data { get { return _data; } }
    }
}
