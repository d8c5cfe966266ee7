/*
 * Keeps one outgoing TCP link to an IPv4 address given as text. AsyncConnect stores the target,
 * starts a timer and begins a non-blocking connect, and onConnect publishes the connected socket
 * in _socket unless Close ran in the meantime. Each timer tick starts a new connect while _socket
 * is null; otherwise it polls the link and drops it when it looks closed. _lock guards _socket,
 * _connecting, _closed and _timer, so at most one connect is in flight at a time. Send,
 * IsConnected and the timer read _socket without the lock and work on their own copy, and every
 * event is raised outside the lock.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PosNetTransport
{
    /// <summary>
    /// Outgoing TCP connection to one device. It connects asynchronously, checks the link every
    /// PingTime seconds and connects again while the link is down.
    /// </summary>
    public class ClientSocket
    {
        /// <summary>
        /// Default for PingTime, in seconds.
        /// </summary>
        public const int DEFAULT_PING_TIME = 5;

        /// <summary>
        /// Guards _socket, _connecting, _closed and _timer against the timer thread, connect
        /// callbacks and callers.
        /// </summary>
        private object _lock = new object();
        private Socket _socket;
        private Timer _timer;
        /// <summary>
        /// Set by beginConnect when it creates a socket and cleared by onConnect or connectFailed,
        /// so a tick that comes during a slow connect does not start a second one.
        /// </summary>
        private bool _connecting;
        /// <summary>
        /// Set by Close and cleared by AsyncConnect; a connect that completes after Close sees it
        /// and closes its socket instead of publishing it.
        /// </summary>
        private bool _closed;
        private int _pingTime = DEFAULT_PING_TIME;

        public delegate void OnBeginConnectHandler(Socket soc, string ip, int port);
        public event OnBeginConnectHandler OnBeginConnect;
        public delegate void OnConnectedHandler(Socket soc, string ip, int port);
        public event OnConnectedHandler OnConnected;
        public delegate void OnDisconnectedHandler(Socket soc, string ip, int port, Exception e);
        public event OnDisconnectedHandler OnDisconnected;
        public delegate void OnConnectErrorHandler(Socket soc, string ip, int port, Exception e);
        public event OnConnectErrorHandler OnConnectError;

        public string IpAddress { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Seconds between link checks (and connection attempts while disconnected); values
        /// below one second count as one.
        /// </summary>
        public int PingTime
        {
            get { return _pingTime; }
            set
            {
                _pingTime = value;
                // The field is written outside the lock, and only the timer change is guarded.
                lock (_lock)
                {
                    if (_timer != null)
                    {
                        // The new period applies from now, for the first tick as well; for
                        // example, PingTime 0 gives 1000 ms.
                        _timer.Change(period, period);
                    }
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                // Reads the field once, so a concurrent disconnect that nulls it between the check
                // and the use cannot cause a null reference.
                Socket socket = _socket;
                return socket != null && socket.Connected;
            }
        }

        private int period
        {
            // For example, PingTime 5 gives 5000 ms, and 0 or -3 gives 1000 ms.
            get { return Math.Max(1, _pingTime) * 1000; }
        }

        public void AsyncConnect(string ip, int port)
        {
            // Set before beginConnect because every connect attempt and event reads these; while a
            // link exists or a connect is in flight, a new address only takes effect at the next
            // reconnect.
            IpAddress = ip;
            Port = port;
            lock (_lock)
            {
                _closed = false;
                // A second AsyncConnect keeps the running timer and its schedule.
                if (_timer == null)
                {
                    // The first tick comes one period from now, so the first attempt is the
                    // beginConnect call below.
                    _timer = new Timer(onTimer, null, period, period);
                }
            }
            beginConnect();
        }

        /// <summary>
        /// Sends the whole buffer; a failure drops the link (it is connected again on the next
        /// check) and gives false.
        /// </summary>
        public bool Send(byte[] data)
        {
            Socket socket = _socket;
            if (socket == null)
            {
                return false;
            }
            try
            {
                // Locking on the socket keeps concurrent Send calls from interleaving the bytes of
                // different buffers.
                lock (socket)
                {
                    int sent = 0;
                    // Socket.Send may take fewer bytes than asked, so the loop repeats from the
                    // offset until all are sent; an empty buffer sends nothing and gives true.
                    while (sent < data.Length)
                    {
                        sent += socket.Send(data, sent, data.Length - sent, SocketFlags.None);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // disconnect ignores the socket if another thread has already dropped or replaced
                // it.
                disconnect(socket, ex);
            }
            return false;
        }

        public void Close()
        {
            Socket socket;
            lock (_lock)
            {
                // Set under the lock so that an in-flight connect sees it in onConnect.
                _closed = true;
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                socket = _socket;
                _socket = null;
            }
            if (socket != null)
            {
                // Only a live link raises OnDisconnected here, with a null exception, which tells
                // this close apart from a drop.
                socket.Close();
                if (OnDisconnected != null)
                {
                    OnDisconnected(socket, IpAddress, Port, null);
                }
            }
        }

        private void beginConnect()
        {
            Socket socket;
            lock (_lock)
            {
                // Returns when closed, when a connect is already running, or when a link exists.
                if (_closed || _connecting || _socket != null)
                {
                    return;
                }
                _connecting = true;
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            if (OnBeginConnect != null)
            {
                // Handlers get the new socket before the connect is issued.
                OnBeginConnect(socket, IpAddress, Port);
            }
            try
            {
                // IPAddress.Parse throws on text that is not an address; that throw, like one from
                // BeginConnect, goes to connectFailed. onConnect receives the socket back as
                // AsyncState.
                socket.BeginConnect(IPAddress.Parse(IpAddress), Port, onConnect, socket);
            }
            catch (Exception ex)
            {
                connectFailed(socket, ex);
            }
        }

        private void onConnect(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                // EndConnect throws if the connect failed.
                socket.EndConnect(ar);
            }
            catch (Exception ex)
            {
                connectFailed(socket, ex);
                return;
            }

            lock (_lock)
            {
                _connecting = false;
                // Close ran while the connect was in progress.
                if (_closed)
                {
                    socket.Close();
                    return;
                }
                _socket = socket;
            }
            if (OnConnected != null)
            {
                OnConnected(socket, IpAddress, Port);
            }
        }

        private void connectFailed(Socket socket, Exception ex)
        {
            lock (_lock)
            {
                _connecting = false;
            }
            // _socket stays null, so the next tick tries again.
            socket.Close();
            if (OnConnectError != null)
            {
                OnConnectError(socket, IpAddress, Port, ex);
            }
        }

        private void disconnect(Socket socket, Exception ex)
        {
            lock (_lock)
            {
                // Only the first caller for a given link clears it, so the close and the event
                // happen once per link.
                if (_socket != socket)
                {
                    return;
                }
                _socket = null;
            }
            socket.Close();
            if (OnDisconnected != null)
            {
                OnDisconnected(socket, IpAddress, Port, ex);
            }
        }

        /// <summary>
        /// A link the device has closed reads as readable with no data.
        /// </summary>
        private void onTimer(object state)
        {
            // A null copy means no link, so this tick becomes a connect attempt.
            Socket socket = _socket;
            if (socket == null)
            {
                beginConnect();
                return;
            }
            try
            {
                // Poll(0, SelectRead) returns at once; readable with zero bytes available means
                // the device closed its end.
                if (!socket.Connected || (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0))
                {
                    // A ConnectionReset error is passed to handlers as the reason.
                    disconnect(socket, new SocketException((int)SocketError.ConnectionReset));
                    // Reconnects on this tick instead of waiting for the next one.
                    beginConnect();
                }
            }
            catch (Exception ex)
            {
                // Only drops the link here, and the next tick reconnects.
                disconnect(socket, ex);
            }
        }
    }
}
