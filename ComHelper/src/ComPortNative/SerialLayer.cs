using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

namespace ComPortNative
{
    /// <summary>
    /// The serial layer behind ComHelper (m_Serial), over System.IO.Ports. Parity and stop bits take
    /// the Win32 DCB values (parity 0-4: none, odd, even, mark, space; stop bits 0 = one,
    /// 1 = one and a half, 2 = two); flow control is a System.IO.Ports.Handshake value (0 none,
    /// 1 XOn/XOff, 2 RTS/CTS, 3 both). Received bytes are read on an own thread (Mono's SerialPort
    /// raises no DataReceived) and handed to the callback set by SetPostData. Every call clears the
    /// last error and records the failure's message in it; 1 means success, 0 failure.
    /// </summary>
    internal unsafe class SerialLayer
    {
        private const int ReadPoll = 100;

        private SerialPort m_Port;
        private Thread m_Reader;
        private volatile bool m_bReading;
        private volatile ORange_ProcessDataCallBack m_PostData;
        private volatile string m_LastError = "";

        public int OpenPortx(sbyte* szPortName, int dwBaudRate, int dwDataBits, int dwParity, int dwStopBits, int dwFlowControl)
        {
            string portName = new string(szPortName);
            CloseDevice();
            return Run(() =>
            {
                var port = new SerialPort(portName, dwBaudRate, (Parity)dwParity, dwDataBits);
                port.StopBits = ToStopBits(dwStopBits);
                port.Handshake = (Handshake)dwFlowControl;
                port.ReadTimeout = ReadPoll;
                port.Open();
                m_Port = port;
            });
        }

        public void SetPostData(ORange_ProcessDataCallBack pPostData)
        {
            m_PostData = pPostData;
        }

        public int SetBaudRate(int dwBaudRate)
        {
            return Run(() => m_Port.BaudRate = dwBaudRate);
        }

        public int SetPortParity(int dwParity)
        {
            return Run(() => m_Port.Parity = (Parity)dwParity);
        }

        public int SetByteSize(int dwDataBits)
        {
            return Run(() => m_Port.DataBits = dwDataBits);
        }

        public int SetStopBits(int dwStopBits)
        {
            return Run(() => m_Port.StopBits = ToStopBits(dwStopBits));
        }

        /// <summary>
        /// Starts the reader thread on the port opened by OpenPortx.
        /// </summary>
        public int OpenDevice()
        {
            return Run(() =>
            {
                m_bReading = true;
                m_Reader = new Thread(ReadLoop) { IsBackground = true, Name = "ComHelper reader" };
                m_Reader.Start();
            });
        }

        public int WriteMessageT1(byte* pbytBuffer, uint dwLength)
        {
            return Run(() =>
            {
                byte[] data = new byte[dwLength];
                Marshal.Copy(new IntPtr(pbytBuffer), data, 0, (int)dwLength);
                m_Port.Write(data, 0, data.Length);
            });
        }

        /// <summary>
        /// Stops the reader (at most one read poll later) and closes the port; closing twice is harmless.
        /// </summary>
        public int CloseDevice()
        {
            return Run(() =>
            {
                m_bReading = false;
                if (m_Reader != null && m_Reader != Thread.CurrentThread)
                {
                    m_Reader.Join();
                }
                m_Reader = null;
                if (m_Port != null)
                {
                    m_Port.Close();
                    m_Port = null;
                }
            });
        }

        /// <summary>
        /// 1 while the port is open and no error is recorded, else 0.
        /// </summary>
        public int GetCommUsbHidStatus()
        {
            SerialPort port = m_Port;
            return port != null && port.IsOpen && m_LastError.Length == 0 ? 1 : 0;
        }

        public string GetLastError()
        {
            return m_LastError;
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            while (m_bReading)
            {
                int count;
                try
                {
                    count = m_Port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    if (m_bReading)
                    {
                        m_LastError = ex.Message;
                    }
                    return;
                }
                if (count == 0)
                {
                    // Readable but no bytes: the line has hung up (a pty's other end closed, a USB adapter gone).
                    m_LastError = "The port was hung up.";
                    return;
                }
                ORange_ProcessDataCallBack postData = m_PostData;
                if (postData != null)
                {
                    fixed (byte* p = buffer)
                    {
                        postData((uint)count, p);
                    }
                }
            }
        }

        private int Run(Action action)
        {
            m_LastError = "";
            try
            {
                action();
                return 1;
            }
            catch (Exception ex)
            {
                m_LastError = ex.Message;
                return 0;
            }
        }

        private static StopBits ToStopBits(int dwStopBits)
        {
            switch (dwStopBits)
            {
                case 0: return StopBits.One;
                case 1: return StopBits.OnePointFive;
                case 2: return StopBits.Two;
                default: throw new ArgumentOutOfRangeException("dwStopBits", dwStopBits, "Stop bits are 0 (one), 1 (one and a half) or 2 (two).");
            }
        }
    }
}
