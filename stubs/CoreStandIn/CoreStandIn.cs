// Stand-in for the core (the host platform's server) that drives PosAggregator through its IIDK
// link (stubs/IidkLink/CoreLink.cs): listens on 127.0.0.1, and when the program connects sends
// SETUP for one aggregator object with two slaves, then PULLDATA, then DELETE, and prints every
// message the program sends back. One message per line, in Msg's text form.
//
//   mono CoreStandIn.exe [port=2245] [type=POS_AGGREGATOR] [id=1] [name=Aggregator] [days=30]
//        [timeout=60] [pull=20] [delete=40] [quit=45] [slave:NAME=CONNECTIONSTRING ...]
//
// pull / delete / quit are seconds after the program connected (0: never). Without slave:
// arguments the slaves are shop1 and shop2, both the database pos_slave on 127.0.0.1. Lines
// typed on stdin: setup, pull, delete, quit, or a message in text form to send as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DRAREREX.Misc;

namespace CoreStandIn
{
    static class Program
    {
        private const string DEFAULT_SLAVE = "Provider=SQLOLEDB.1;Data Source=127.0.0.1;Initial Catalog=pos_slave;User ID=pos;Password=pos";

        private static readonly Dictionary<string, string> _options = new Dictionary<string, string>
        {
            { "port", "2245" }, { "type", "POS_AGGREGATOR" }, { "id", "1" }, { "name", "Aggregator" },
            { "days", "30" }, { "timeout", "60" }, { "pull", "20" }, { "delete", "40" }, { "quit", "45" }
        };
        private static readonly List<KeyValuePair<string, string>> _slaves = new List<KeyValuePair<string, string>>();
        private static readonly object _lock = new object();
        private static readonly ManualResetEvent _quit = new ManualResetEvent(false);
        private static StreamWriter _writer;

        static int Main(string[] args)
        {
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq <= 0)
                {
                    Console.Error.WriteLine("bad argument: " + arg);
                    return 2;
                }
                if (arg.StartsWith("slave:", StringComparison.Ordinal))
                    _slaves.Add(new KeyValuePair<string, string>(arg.Substring(6, eq - 6), arg.Substring(eq + 1)));
                else
                    _options[arg.Substring(0, eq)] = arg.Substring(eq + 1);
            }
            if (_slaves.Count == 0)
            {
                _slaves.Add(new KeyValuePair<string, string>("shop1", DEFAULT_SLAVE));
                _slaves.Add(new KeyValuePair<string, string>("shop2", DEFAULT_SLAVE));
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(_options["port"], CultureInfo.InvariantCulture));
            listener.Start();
            print("core stand-in listening on " + listener.LocalEndpoint);
            new Thread(readConsole) { IsBackground = true }.Start();
            new Thread(() => accept(listener)) { IsBackground = true }.Start();
            _quit.WaitOne();
            listener.Stop();
            print("core stand-in stopped");
            return 0;
        }

        private static void accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                print("program connected from " + client.Client.RemoteEndPoint);
                NetworkStream stream = client.GetStream();
                lock (_lock)
                    _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                new Thread(() => script()) { IsBackground = true }.Start();
                try
                {
                    StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        print("<- " + line);
                }
                catch (IOException)
                {
                }
                print("program disconnected");
                lock (_lock)
                    _writer = null;
                client.Close();
            }
        }

        /// <summary>
        /// SETUP at once, then PULLDATA, DELETE and the end at their times.
        /// </summary>
        private static void script()
        {
            command("setup");
            var steps = new[] { "pull", "delete", "quit" };
            DateTime start = DateTime.Now;
            foreach (string step in steps)
            {
                int seconds = int.Parse(_options[step], CultureInfo.InvariantCulture);
                if (seconds <= 0)
                    continue;
                TimeSpan wait = start.AddSeconds(seconds) - DateTime.Now;
                if (wait > TimeSpan.Zero && _quit.WaitOne(wait))
                    return;
                command(step);
            }
        }

        private static void readConsole()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0)
                    command(line);
            }
        }

        private static void command(string text)
        {
            switch (text)
            {
                case "setup":
                    send(setup());
                    break;
                case "pull":
                    send(objectMsg("PULLDATA").ToString());
                    break;
                case "delete":
                    send(objectMsg("DELETE").ToString());
                    break;
                case "quit":
                    _quit.Set();
                    break;
                default:
                    send(text);
                    break;
            }
        }

        private static Msg objectMsg(string action)
        {
            return new Msg(_options["type"], _options["id"], action);
        }

        private static string setup()
        {
            Msg msg = objectMsg("SETUP");
            msg.SetParam("name", _options["name"]);
            msg.SetParam("days", _options["days"]);
            List<Msg> servers = new List<Msg>();
            for (int i = 0; i < _slaves.Count; i++)
            {
                Msg server = new Msg("SERVER", i.ToString(CultureInfo.InvariantCulture), "SETUP");
                server.SetParam("slave", _slaves[i].Key);
                server.SetParam("connectionstring", _slaves[i].Value);
                server.SetParam("timeout", _options["timeout"]);
                server.SetParam("active", true);
                servers.Add(server);
            }
            msg.SetUnion("SERVER", servers);
            return msg.ToString();
        }

        private static void send(string text)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    print("not connected, not sent: " + text);
                    return;
                }
                try
                {
                    _writer.WriteLine(text);
                    print("-> " + text);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    print("not sent: " + ex.Message);
                }
            }
        }

        private static void print(string text)
        {
            Console.WriteLine("{0:HH:mm:ss} {1}", DateTime.Now, text);
        }
    }
}
