/*
 * Wraps a native serial object, m_Serial, so managed callers can open, configure, write to and
 * close a port. InitConnection opens the port, registers a callback, applies the settings, then
 * opens the device. Received bytes are copied into managed arrays and passed to ProcessData, which
 * dispatches on TRANSPORT_PROTOCOL. A counter, m_nCount, rises in the constructor and falls in the
 * finalizer.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace ComPortNative
{
    public partial class ComHelper
    {
        public ComHelper()
        {
            // Interlocked keeps the increment atomic when instances are created on several
            // threads.
            System.Threading.Interlocked.Increment(ref m_nCount);
        }

        ~ComHelper()
        {
            // The buffer is cleared only when the decrement brings m_nCount to zero, e.g. from 1
            // to 0.
            if (System.Threading.Interlocked.Decrement(ref m_nCount) == 0)
            {
                m_Buffer.Clear();
            }
        }

        public void ProcessData(byte[] lpData)
        {
            // A value of 1 selects T1_ProcessData and 0 selects T0_ProcessData; any other value
            // leaves the data unhandled.
            if (TRANSPORT_PROTOCOL == 1)
            {
                T1_ProcessData(lpData);
            }
            else if (TRANSPORT_PROTOCOL == 0)
            {
                T0_ProcessData(lpData);
            }

        }

        public unsafe void InitConnection(string sPortName, int dwBaudRate, int dwDataBits, int dwParity, int dwStopBits, int dwFlowControl)
        {
            
            // OpenPortx takes an sbyte pointer, so the name is copied to unmanaged ANSI memory,
            // which is freed at the end whether or not the open succeeds.
            System.IntPtr szPortName = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(sPortName);
            // Callback registration, the settings and OpenDevice run only when OpenPortx returns
            // 1.
            if (m_Serial.OpenPortx((sbyte*)szPortName, dwBaudRate, dwDataBits, dwParity, dwStopBits, dwFlowControl) == 1)
            {
                m_Serial.SetPostData(delegate(uint dwLength, byte* pbuffer)
                {
                    // dwLength bytes are copied from the native pointer into a new managed array,
                    // e.g. dwLength 4 gives a 4-byte array for ProcessData.
                    byte[] retByte = new byte[dwLength];
                    IntPtr newData = new IntPtr(pbuffer);
                    System.Runtime.InteropServices.Marshal.Copy(newData, retByte, 0, (int)dwLength);
                    this.ProcessData(retByte);
                });
                m_Serial.SetBaudRate(dwBaudRate);
                m_Serial.SetPortParity(dwParity);
                m_Serial.SetByteSize(dwDataBits);
                m_Serial.SetStopBits(dwStopBits);
                m_Serial.OpenDevice();
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(szPortName);

        }


        public unsafe void WriteMessage(byte[] pbytBufferSend)
        {
            // The bytes are copied into unmanaged memory for WriteMessageT1, and that memory is
            // freed once the call returns.
            IntPtr ip = System.Runtime.InteropServices.Marshal.AllocHGlobal(pbytBufferSend.Length);
            System.Runtime.InteropServices.Marshal.Copy(pbytBufferSend, 0, ip, pbytBufferSend.Length);
            byte* bp = (byte*)ip.ToPointer();
            m_Serial.WriteMessageT1(bp, (uint)pbytBufferSend.Length);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
        }

        public void CloseConnection()
        {
            m_Serial.CloseDevice();
        }

        public int GetCommUsbHidStatus()
        {
            return m_Serial.GetCommUsbHidStatus();
        }

        public string GetLastError()
        {

            return m_Serial.GetLastError();
        }

        public unsafe void SetPostData(ORange_ProcessDataCallBack pPostData)
        {
            m_Serial.SetPostData(pPostData);
        }

        public delegate void PostData(uint dwLength, byte[] buffer);
        public event PostData OnProcessData;

        public Collection<byte> m_Buffer = new Collection<byte>();
    }
}
