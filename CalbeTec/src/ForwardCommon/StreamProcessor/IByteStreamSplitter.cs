/*
 * Contract for feeding bytes in chunks and receiving completed blocks through an event.
 */
using System;

namespace ForwardCommon.StreamProcessor
{
    internal interface IByteStreamSplitter
    {
        void AddBytes(byte[] bytes);
        event EventHandler<DataReadyArgs> OnDataReady; 
    }
}
