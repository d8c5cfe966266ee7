// Stand-in for the host's IIDK ActiveX control (AxIIDK_COMLib), the program's link to the core.
// There is no COM under Mono, so this link speaks to the core stand-in (stubs/CoreStandIn) over
// TCP: one message per line, in Msg's text form (007 DRAREREX.Misc.Msg.ToString()).
// Address: appSettings "CoreHost" (default 127.0.0.1) and "CorePort" (default: the object port
// the program asks for) in the program's .exe.config.
using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IidkStandIn
{
    public class CoreLink : IDisposable
    {
        private static readonly TimeSpan RECONNECT_DELAY = TimeSpan.FromSeconds(2);

        private readonly object _lock = new object();
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;
        private TcpClient _client;
        private StreamWriter _writer;

        public event Action Connected;
        public event Action Disconnected;
        /// <summary>Raised on the link's own thread, one call per line received.</summary>
        public event Action<string> MessageReceived;

        public string Host { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Connects in the background and reconnects whenever the core goes away.
        /// </summary>
        public void Start(int objectPort)
        {
            Host = ConfigurationManager.AppSettings["CoreHost"] ?? "127.0.0.1";
            int port;
            Port = int.TryParse(ConfigurationManager.AppSettings["CorePort"], out port) ? port : objectPort;
            _thread = new Thread(run) { IsBackground = true, Name = "CoreLink" };
            _thread.Start();
        }

        public bool Send(string text)
        {
            lock (_lock)
            {
                if (_writer == null)
                    return false;
                try
                {
                    _writer.WriteLine(text);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        public void Dispose()
        {
            _stop.Set();
            lock (_lock)
            {
                if (_client != null)
                    _client.Close();
            }
            if (_thread != null && _thread != Thread.CurrentThread)
                _thread.Join(TimeSpan.FromSeconds(5));
        }

        private void run()
        {
            while (!_stop.WaitOne(0))
            {
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(Host, Port);
                }
                catch (SocketException)
                {
                    client.Close();
                    _stop.WaitOne(RECONNECT_DELAY);
                    continue;
                }
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                lock (_lock)
                {
                    _client = client;
                    _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                }
                raise(Connected);
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0)
                            continue;
                        Action<string> handler = MessageReceived;
                        if (handler != null)
                            handler(line);
                    }
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                lock (_lock)
                {
                    _writer = null;
                    _client = null;
                }
                client.Close();
                raise(Disconnected);
                _stop.WaitOne(RECONNECT_DELAY);
            }
        }

        private static void raise(Action handler)
        {
            if (handler != null)
                handler();
        }
    }
}
