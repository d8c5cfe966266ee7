using System;

namespace ComPortNative
{
    /// <summary>
    /// Receive callback of the serial layer: dwLength bytes at pbuffer, valid only during the call.
    /// </summary>
    public unsafe delegate void ORange_ProcessDataCallBack(uint dwLength, byte* pbuffer);

    public partial class ComHelper
    {
        private static int m_nCount;

        private readonly SerialLayer m_Serial = new SerialLayer();

        /// <summary>
        /// 1 = T1, 0 = T0 (see ProcessData). T1 by default, the protocol WriteMessage sends with.
        /// </summary>
        public int TRANSPORT_PROTOCOL = 1;

        // No framing is known for either protocol: both hand the bytes on as they were received.
        private void T0_ProcessData(byte[] lpData)
        {
            OnProcessData?.Invoke((uint)lpData.Length, lpData);
        }

        private void T1_ProcessData(byte[] lpData)
        {
            OnProcessData?.Invoke((uint)lpData.Length, lpData);
        }
    }
}
