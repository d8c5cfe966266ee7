/*
 * Contract for feeding raw bytes in and receiving completed blocks by event.
 */
namespace ForwardCommon.StreamProcessor
{
    internal interface IByteStreamSplitter
    {
        void AddBytes(byte[] bytes);
        event System.EventHandler<DataReadyArgs> OnDataReady;
    }
}
