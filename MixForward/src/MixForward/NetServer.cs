/*
 * Adapts a NetTransportServer to the IServer contract, turning its connect, disconnect, data and
 * error callbacks into events keyed by a client id built from the remote endpoint. Connecting
 * stores the client's socket under that id and disconnecting removes it, so Send reaches only
 * clients currently in the table. Received bytes are copied into an exact-length array before the
 * data event is raised. Start makes the transport listen, and Dispose only stops it.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using PosNetTransport;
using DRAREREX.Misc;
using ForwardContracts;


namespace MixForward
{
    class NetServer : IServer, IErrorReporter
    {
        #region IServer Members

        public event EventHandler<ServerEventArgs> OnClientConnected;

        public event EventHandler<ServerEventArgs> OnClientDisconnected;

        public event EventHandler<ServerDataEventArgs> OnDataReceived;

        public event ContainingEventHandler<Exception> OnError;

        PosNetTransport.NetTransportServer _server = new PosNetTransport.NetTransportServer();
        /// <summary>
        /// Maps "address:port" ids to live sockets; Send looks ids up here.
        /// </summary>
        Dictionary<String, Socket> _sockets = new Dictionary<String, Socket>();
        int _port;
        ProtocolType _protocolType;
        IPAddress _multicastIp;

        public NetServer(int port, ProtocolType protocolType, IPAddress multicastIp)
            : base()
        {
            _port = port;
            _protocolType = protocolType;
            _multicastIp = multicastIp;
            // Handlers are attached in the constructor so that callbacks are relayed as soon as
            // Start begins listening.
            _server.OnClientConnected += new NetTransportServer.OnClientConnectedHandler(onClientConnected);
            _server.OnClientDisconnected += new NetTransportServer.OnClientDisconnectedHandler(onClientDisconnected);
            _server.OnRawDataReceived += new NetTransportServer.OnRawDataReceivedHandler(onDataReceived);
            _server.OnTransportError += new NetTransportServer.OnTransportErrorHandler(onError);
        }

        public string Name
        {
            // Any protocol other than Tcp is labelled UDP, so port 5000 with Udp gives "'UDP'
            // server at port 5000".
            get { return string.Format("'{0}' server at port {1}", (_protocolType == ProtocolType.Tcp ? "TCP" : "UDP"), _port);  }
        }

        public bool Start()
        {
            return _server.Listen(_port, _protocolType, _multicastIp);
        }

        public void Stop()
        {
            _server.Stop();
        }

        #endregion


        public bool Send(string clientId, byte[] data)
        {
            try
            {
                Socket socket;
                // An unknown or already disconnected id skips the send and returns false.
                if (_sockets.TryGetValue(clientId, out socket))
                {
                    // Each call uses a new SocketAsyncEventArgs, and true means the send was
                    // started, not that it finished.
                    SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                    args.SetBuffer(data, 0, data.Length);
                    args.Completed += socketSendCompleted;
                    socket.SendAsync(args);
                    return true;
                }
            }
            catch (Exception ex)
            {
                onError(ex);
            }
            return false;
        }
        void socketSendCompleted(object sender, SocketAsyncEventArgs socketAsyncEventArgs)
        {
            // Drops the reference to the caller's data once the asynchronous send reports
            // completion.
            socketAsyncEventArgs.SetBuffer(null, 0, 0);
        }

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

        void onClientConnected(System.Net.Sockets.Socket socket, IPEndPoint pt)
        {
            string clientId = getClientId(pt);
            _sockets[clientId] = socket;
            CSU.Call<ServerEventArgs>(this, OnClientConnected, new ServerEventArgs(clientId, clientId));
        }

        void onClientDisconnected(System.Net.Sockets.Socket socket, IPEndPoint pt)
        {
            string clientId = getClientId(pt);
            _sockets.Remove(clientId);
            CSU.Call<ServerEventArgs>(this, OnClientDisconnected, new ServerEventArgs(clientId, clientId));
        }

        void onDataReceived(System.Net.Sockets.Socket socket, byte[] buffer, int length, IPEndPoint pt)
        {
            try
            {
                string clientId = getClientId(pt);
                // The transport's buffer can be longer than the data, so only length bytes are
                // kept: a 4096-byte buffer with length 10 yields a 10-byte packet.
                byte[] packet = new byte[length];
                Array.Copy(buffer, packet, length);
                CSU.Call<ServerDataEventArgs>(this, OnDataReceived, new ServerDataEventArgs(clientId, clientId, packet, new PluginAdditionalInfo() { Address = pt.Address }));
            }
            catch (Exception ex) { onError(ex); }
        }

        /// <summary>
        /// This overload matches the transport's error handler signature and forwards to the
        /// general one.
        /// </summary>
        void onError(SocketException ex)
        {
            onError((Exception)ex);
        }

        void onError(Exception ex)
        {
            CSU.Call<Exception>(this, OnError, ex);
        }

        string getClientId(IPEndPoint pt)
        {
            if (pt == null)
            {
                // A null endpoint gives an empty id.
                return string.Empty;
            }
            return string.Format("{0}:{1}", pt.Address, pt.Port);
        }
    }
}
