/*
 * Reads raw bytes from one serial port and raises OnDataReceived once per successful Read, with no
 * framing, so a longer transmission may arrive over several events. Start opens the port, starts
 * the reader thread and only then raises OnClientConnected. The reader raises OnClientDisconnected
 * whenever it leaves its loop: the port failed, the other end hung up, or Stop set the flag. Stop
 * sets the flag, waits for the reader, then closes the port. Send writes back to the port only
 * while it is open.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using DRAREREX.Misc;
using ForwardContracts;

namespace MixForward
{
    /// <summary>
    /// Input from one serial port; the port name is the id of its only client. The port is read
    /// in the server's own thread, since Mono's SerialPort never raises DataReceived.
    /// </summary>
    class SerialPortServer : IServer, IErrorReporter
    {
        #region IServer Members

        public event EventHandler<ServerEventArgs> OnClientConnected;

        public event EventHandler<ServerEventArgs> OnClientDisconnected;

        public event EventHandler<ServerDataEventArgs> OnDataReceived;

        public event ContainingEventHandler<Exception> OnError;

        /// <summary>
        /// Read timeout in milliseconds. It bounds how long the reader stays blocked before it
        /// checks the stop flag again, and Stop's join waits four of these timeouts (2000 ms).
        /// </summary>
        private const int READ_TIMEOUT = 500;
        private const int BUFFER_SIZE = 4096;

        SerialPort _port;
        Thread _reader;
        /// <summary>
        /// Set by Stop on the caller's thread and read by the reader thread; volatile so each loop
        /// pass sees the newest value.
        /// </summary>
        volatile bool _stop;

        public SerialPortServer(string portName, int baudRate, bool dtrEnable, bool rtsEnable)
        {
            _port = new SerialPort(portName, baudRate);
            _port.DtrEnable = dtrEnable;
            _port.RtsEnable = rtsEnable;
            _port.ReadTimeout = READ_TIMEOUT;
        }

        public string Name
        {
            get { return string.Format("'RS232' server at port {0}", _port.PortName); }
        }

        public bool Start()
        {
            try
            {
                _port.Open();
            }
            catch (Exception ex)
            {
                onError(ex);
                return false;
            }

            // Cleared before the thread starts, so a Start after Stop reads again instead of
            // leaving its loop at once.
            _stop = false;
            _reader = new Thread(readLoop) { IsBackground = true, Name = Name };
            _reader.Start();
            CSU.Call<ServerEventArgs>(this, OnClientConnected, new ServerEventArgs(_port.PortName, _port.PortName));
            return true;
        }

        public void Stop()
        {
            _stop = true;
            if (_reader != null)
            {
                _reader.Join(READ_TIMEOUT * 4);
                _reader = null;
            }
            // The IsOpen check means Stop after a failed Start leaves the port alone.
            if (_port.IsOpen)
            {
                _port.Close();
            }
        }

        public bool Send(string clientId, byte[] data)
        {
            try
            {
                // The port is the only client.
                if (clientId == _port.PortName && _port.IsOpen)
                {
                    // A null data throws here; like a write failure, it is reported through
                    // OnError and gives false.
                    _port.Write(data, 0, data.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                onError(ex);
            }
            return false;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Stop();
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        void readLoop()
        {
            byte[] buffer = new byte[BUFFER_SIZE];
            while (!_stop)
            {
                int length;
                try
                {
                    length = _port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    // The port is gone (or closed by Stop): the client is disconnected.
                    if (!_stop)
                    {
                        onError(ex);
                    }
                    break;
                }
                if (length <= 0)
                {
                    // Nothing read without a timeout: the other end hung up.
                    break;
                }

                // An exception from the data handlers is reported, and reading goes on with the
                // next Read.
                try
                {
                    // The buffer is reused by the next Read, so each event gets its own array of
                    // exactly the bytes read: a read of 12 bytes gives a 12-byte packet, not 4096.
                    byte[] packet = new byte[length];
                    Array.Copy(buffer, packet, length);
                    CSU.Call<ServerDataEventArgs>(this, OnDataReceived, new ServerDataEventArgs(_port.PortName, _port.PortName, packet, new PluginAdditionalInfo()));
                }
                catch (Exception ex) { onError(ex); }
            }
            CSU.Call<ServerEventArgs>(this, OnClientDisconnected, new ServerEventArgs(_port.PortName, _port.PortName));
        }

        void onError(Exception ex)
        {
            CSU.Call<Exception>(this, OnError, ex);
        }
    }
}
