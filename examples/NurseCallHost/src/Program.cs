// Example that plays the nurse-call host program's part for Espa.dll: it hands an IAlertNursesClient
// (station addresses, transport) to EspaAlertNursesConnector, starts the transport and prints every
// AlertNursesData it receives.
//
//   mono NurseCallHost.exe tcp:127.0.0.1:17301 [controlStation=1] [poolStation=2]
//   mono NurseCallHost.exe /tmp/espa-host [controlStation=1] [poolStation=2]   (serial line, e.g. a socat pty)
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using AlertNursesContract;
using AlertNursesContract.Data;
using AlertNursesContract.Data.Interface;
using DRAREREX.Misc;
using Espa;

namespace NurseCallHost
{
    /// <summary>
    /// Holds the values parsed from the command line and prints what the connector passes back.
    /// </summary>
    internal class Program : IAlertNursesClient
    {
        /// <summary>
        /// Set in Main from the second argument, or 1 when it is absent.
        /// </summary>
        public int ControlStation { get; set; }
        public int PoolStation { get; set; }
        public IAlertNursesConnector Connector { get; set; }

        /// <summary>
        /// Commands that are not AlertNursesData are ignored without output.
        /// </summary>
        public void OnObtainData(IAlertNursesCommand data)
        {
            AlertNursesData alert = data as AlertNursesData;
            if (alert == null) return;
            Console.WriteLine("data: header {0}, {1} records", alert.Header, alert.AlertNursesRecords.Count);
            foreach (AlertNursesDataRecord record in alert.AlertNursesRecords)
                Console.WriteLine("  record {0}: {1}", record.Identifier, record.Value);
        }

        public void OnError(Exception error)
        {
            Console.Error.WriteLine("error: " + error.Message);
        }

        /// <summary>
        /// Returns 2 when no address is given and 0 after a clean stop.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: NurseCallHost.exe tcp:HOST:PORT | SERIAL-DEVICE [controlStation] [poolStation]");
                return 2;
            }
            // int.Parse throws on a station argument that is not a number, which ends the program
            // before anything opens.
            Program client = new Program
            {
                ControlStation = args.Length > 1 ? int.Parse(args[1]) : 1,
                PoolStation = args.Length > 2 ? int.Parse(args[2]) : 2,
                Connector = new StreamConnector(args[0])
            };
            ManualResetEvent stopped = new ManualResetEvent(false);
            // Cancelling the default Ctrl+C exit lets Main leave the using block and dispose
            // things in order.
            Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stopped.Set(); };

            // The using block disposes the Espa connector before the transport is disposed below.
            using (EspaAlertNursesConnector espa = new EspaAlertNursesConnector(client))
            {
                // After the connector's own handler, which stops its parser first.
                client.Connector.OnStopped += delegate { stopped.Set(); };
                // Start opens the connection synchronously, so a refused TCP connect or a missing
                // device throws out of Main.
                client.Connector.Start();
                Console.WriteLine("connected to {0}, control station {1}, this station {2}", args[0], client.ControlStation, client.PoolStation);
                // Wakes on Ctrl+C or when the transport stops by itself.
                stopped.WaitOne();
            }
            // Dispose calls Stop, which returns at once if the transport has already stopped.
            client.Connector.Dispose();
            Console.WriteLine("stopped");
            return 0;
        }
    }

    /// <summary>
    /// Transport over TCP ("tcp:host:port") or a serial device opened as a file (a socat pty here,
    /// the line settings being made by whoever creates it): hands every received chunk to
    /// OnDataReceived and writes what Put gets.
    /// </summary>
    internal class StreamConnector : IAlertNursesConnector
    {
        private readonly string _address;
        private TcpClient _tcp;
        private Stream _input;
        private Stream _output;
        private Thread _reader;
        /// <summary>
        /// Volatile because the reader thread reads it while Put and Stop change it.
        /// </summary>
        private volatile bool _connected;

        public StreamConnector(string address)
        {
            _address = address;
        }

        public bool IsEmpty { get { return true; } }
        public bool IsConnected { get { return _connected; } }
        public int CommandInterval { get; set; }

        public event ContainingEventHandler<object> OnDataReceived;
        public event ContainingEventHandler<Exception> OnError;
        public event EventHandler OnStarted;
        public event EventHandler OnStopped;
        public event EventHandler OnInit;

        public void Start()
        {
            OnInit?.Invoke(this, EventArgs.Empty);
            if (_address.StartsWith("tcp:"))
            {
                string[] parts = _address.Split(':');
                _tcp = new TcpClient(parts[1], int.Parse(parts[2]));
                // One NetworkStream serves both directions.
                _input = _output = _tcp.GetStream();
            }
            else
            {
                // Two streams on the same path, each with a one-byte buffer, so reads and writes
                // reach the device at once; FileShare.ReadWrite lets the second open succeed while
                // the first is held.
                _input = new FileStream(_address, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                _output = new FileStream(_address, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            }
            // Set before the reader starts, so Put accepts writes and read errors are reported.
            _connected = true;
            // A background thread does not keep the process alive.
            _reader = new Thread(read) { IsBackground = true, Name = "transport reader" };
            _reader.Start();
            OnStarted?.Invoke(this, EventArgs.Empty);
        }

        public void Put(byte[] command)
        {
            // Locking with Stop keeps a write from landing on a stream that is being closed.
            lock (this)
            {
                // Writes made while stopped are dropped silently.
                if (!_connected) return;
                _output.Write(command, 0, command.Length);
                _output.Flush();
            }
        }

        private void read()
        {
            // Chunks are at most 256 bytes and follow how the stream delivered them, so handlers
            // may see a message split over several chunks.
            byte[] buffer = new byte[256];
            try
            {
                int count;
                // Read returns 0 when the other end has closed.
                while ((count = _input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // A fresh array for each chunk, because the buffer is reused on the next read.
                    byte[] chunk = new byte[count];
                    Array.Copy(buffer, chunk, count);
                    OnDataReceived?.Invoke(this, new ContainingEventArgs<object>(chunk));
                }
            }
            catch (Exception ex)
            {
                // Once Stop has closed the streams, the read throws; that error is not reported
                // because _connected is already false.
                if (_connected) OnError?.Invoke(this, new ContainingEventArgs<Exception>(ex));
            }
            // When the stream ended by itself, Stop runs on a pool thread, closing the streams and
            // raising OnStopped, which releases Main's wait.
            if (_connected) ThreadPool.QueueUserWorkItem(delegate { Stop(); });
        }

        public void Stop()
        {
            lock (this)
            {
                if (!_connected) return;
                // Cleared under the lock first, so concurrent calls return early and OnStopped is
                // raised once.
                _connected = false;
                if (_tcp != null) _tcp.Close();
                _input.Close();
                // For TCP the input and output are the same stream, so it is closed only once.
                if (_output != _input) _output.Close();
            }
            // Raised outside the lock, so handlers may call Put or Stop.
            OnStopped?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
