/*
 * Keeps one outgoing ClientSocket per terminal id and starts each one's connection in Add. It
 * re-raises each socket's connect, disconnect and error events through the pool's own events. Send
 * writes a buffer to the terminal's socket and then to the socket stored under "*", and reports
 * problems as text through OnSendError. The PingTime setter pushes its value onto the sockets held
 * at that moment. Close unhooks and closes every socket and empties the map.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;

namespace PosNetTransport
{
    public class ClientSocketPool
    {
        /// <summary>
        /// Keyed by terminal id; the key "*" is the catch-all destination that Send also writes to
        /// for every terminal.
        /// </summary>
        private Dictionary<string, ClientSocket> m_socks = new Dictionary<string, ClientSocket>();
        private int _pingTime;
        public int PingTime {
            get{
                return _pingTime;
            }
            set{
                // Add never applies the stored value, so only sockets already in the map when the
                // setter runs receive it.
                _pingTime = value;
                foreach (ClientSocket soc in m_socks.Values) {
                    soc.PingTime = _pingTime;
                }
            }
        }
        /// <summary>
        /// Reusing an id closes the entry's socket and replaces it. The connection is started
        /// asynchronously, so a Send right after Add finds the socket not yet connected and fails.
        /// </summary>
        public void Add(string id, string ip, int port)
        {
            if (m_socks.ContainsKey(id))
            {
                // The old socket is closed before the new one is stored under the same key.
                m_socks[id].Close();
            }
            ClientSocket soc = new ClientSocket();
            soc.OnBeginConnect += new ClientSocket.OnBeginConnectHandler(OnBeginConnect_Sock);
            soc.OnConnected += new ClientSocket.OnConnectedHandler(OnConnected_Sock);
            soc.OnDisconnected += new ClientSocket.OnDisconnectedHandler(OnDisconnected_Sock);
            soc.OnConnectError += new ClientSocket.OnConnectErrorHandler(OnClientConnectError_Sock);
            // The indexer overwrites an existing key instead of throwing as Dictionary.Add would,
            // so reusing an id cannot fail here.
            m_socks[id] = soc;
            m_socks[id].AsyncConnect(ip, port);
        }
        public delegate void OnBeginConnectHandler(Socket soc, string ip, int port);
        public event OnBeginConnectHandler OnBeginConnect;
        public delegate void OnConnectedHandler(Socket soc, string ip, int port);
        public event OnConnectedHandler OnConnected;
        public delegate void OnDisconnectedHandler(Socket soc, string ip, int port, Exception e);
        public event OnDisconnectedHandler OnDisconnected;
        public delegate void OnConnectErrorHandler(Socket soc, string ip, int port, Exception e);
        public event OnConnectErrorHandler OnConnectError;
        /// <summary>
        /// Like the three forwarders below, it re-raises the socket's event with the same arguments
        /// and does nothing when the pool's event has no subscribers.
        /// </summary>
        public void OnClientConnectError_Sock(Socket soc, string ip, int port, Exception e)
        {
            if (OnConnectError != null)
            {
                OnConnectError(soc, ip, port, e);
            }
        }
        private void OnBeginConnect_Sock(Socket soc, string ip, int port)
        {
            if (OnBeginConnect != null)
            {
                OnBeginConnect(soc, ip, port);
            }
        }
        private void OnConnected_Sock(Socket soc, string ip, int port)
        {
            if (OnConnected != null)
            {
                OnConnected(soc, ip, port);
            }
        }
        private void OnDisconnected_Sock(Socket soc, string ip, int port, Exception e)
        {
            if (OnDisconnected != null)
            {
                OnDisconnected(soc, ip, port, e);
            }
        }

        public delegate void OnSendErrorHandler(string str);
        public event OnSendErrorHandler OnSendError;
        public delegate void OnTrySendHandler(string id);
        public event OnTrySendHandler OnTrySend;
        public bool Send(string id, byte[] value)
        {
            // Raised before any lookup, so it fires even when the id has no destination.
            if (OnTrySend != null)
            {
                OnTrySend(id);
            }
            bool allSent = true;
            // The order matters: the terminal's destination is tried before the catch-all, which
            // is sent to once when it is the terminal's own id.
            string[] ids = id == "*" ? new string[1] { id } : new string[2] { id, "*" };
            foreach (string k in ids) {
                // Starts true, so a missing key never counts as a failure; only a present but
                // unconnected socket, or a failed ClientSocket.Send, clears it.
                bool sent = true;
                if (m_socks.ContainsKey(k)) {
                    if (m_socks[k] != null && m_socks[k].IsConnected) {
                        if (!m_socks[k].Send(value)) {
                            sent = false;
                        }
                    } else {
                        sent = false;
                    }
                } else {
                    // A missing "*" entry is silent. A missing terminal raises an error text but
                    // leaves allSent true. For example, Send("A") with only "*" connected reports
                    // that 'A' has no destination, sends to "*" and returns true.
                    if(k != "*") {
                        string str = string.Format("Terminal '{0}' don't have destination!",k);
                        if (OnSendError != null)
                        {
                            OnSendError(str);
                        }
                    }
                }
                // Failures are reported with the destination's address and port, so they can be
                // told apart from a missing destination; only the destination that failed is named.
                if (!sent)
                {
                    allSent = false;
                    ClientSocket soc = m_socks[k];
                    string str = string.Format("No connection with {0}:{1} for terminal '{2}'",soc.IpAddress,soc.Port,k);
                    if (OnSendError != null)
                    {
                        OnSendError(str);
                    }                    
                }
            }
            // True unless some present destination could not be written to.
            return allSent;
        }
        public void Close()
        {
            foreach (KeyValuePair<string,ClientSocket> de in m_socks) {
                // Unsubscribing with a new delegate instance works because delegates compare equal
                // when their target and method match.
                de.Value.OnBeginConnect -= new ClientSocket.OnBeginConnectHandler(OnBeginConnect_Sock);
                de.Value.OnConnected -= new ClientSocket.OnConnectedHandler(OnConnected_Sock);
                de.Value.OnDisconnected -= new ClientSocket.OnDisconnectedHandler(OnDisconnected_Sock);
                de.Value.Close();
            }
            // After this, Send reports every id except "*" as having no destination.
            m_socks.Clear();
        }
    }
}
