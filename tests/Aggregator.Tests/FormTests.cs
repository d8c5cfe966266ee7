/*
 * End-to-end test of PosAggregatorMainForm. The test plays the core: it listens on a loopback
 * port, and a subclass points the form's CoreObjectPort at it. The form runs on its own STA
 * thread, and the test accepts the form's connection. A background thread parses each received
 * line into a Msg queue. The test then writes SETUP, PULLDATA and DELETE and checks the NOTIFY_
 * replies, the central PostgreSQL rows and the form's client list.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAREREX.Misc;
using PosAggregator;
using PosAggregator.Stubs;
using Xunit;

namespace Aggregator.Tests
{
    /// <summary>
    /// The program's window as it runs: it connects to the core (here the test, listening on a
    /// port of 17400-17499) and answers its messages.
    /// </summary>
    public class FormTests
    {
        /// <summary>
        /// Port is set in the object initializer, before Application.Run shows the form.
        /// </summary>
        class Form : PosAggregatorMainForm
        {
            public int Port;

            protected override int CoreObjectPort
            {
                get { return Port; }
            }
        }

        private static TcpListener listen()
        {
            // Ports are tried in order, and the first that binds is returned. A SocketException
            // means the port is taken, so the next one is tried.
            for (int port = 17400; port < 17500; port++)
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    return listener;
                }
                catch (SocketException)
                {
                }
            }
            throw new InvalidOperationException("no free port in 17400-17499");
        }

        /// <summary>
        /// Messages are taken until one has the wanted action, and others are dropped. Each wait
        /// gets the seconds left, but at least 1: with 20 s and 19.5 s gone, (int)0.5 is 0, so
        /// Math.Max gives 1.
        /// </summary>
        private static Msg next(BlockingCollection<Msg> received, string action, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                Msg msg = Messages.Take(received, Math.Max(1, (int)(end - DateTime.Now).TotalSeconds));
                if (msg.Action == action)
                    return msg;
            }
        }

        [Fact]
        public void Core_SetupPulldataDelete_DriveTheObject()
        {
            TestRunner.Use(new NpgsqlStoredProcRunner());
            Pg.FreshSlave();
            string server = Pg.NewServerName();
            TcpListener listener = listen();
            Form form = null;
            var shown = new ManualResetEvent(false);
            // The form runs on its own thread, with the apartment set to STA before Start. The
            // shown event tells the test the window is up.
            var ui = new Thread(() =>
            {
                form = new Form { Port = ((IPEndPoint)listener.LocalEndpoint).Port };
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                Assert.True(shown.WaitOne(TimeSpan.FromSeconds(20)));
                // 10,000,000 microseconds is 10 s. Polling first means AcceptTcpClient only runs
                // once the form's connection is waiting.
                Assert.True(listener.Server.Poll(10000000, SelectMode.SelectRead));
                using (TcpClient core = listener.AcceptTcpClient())
                {
                    NetworkStream stream = core.GetStream();
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    var received = new BlockingCollection<Msg>();
                    // A background thread, so it cannot keep the process alive. IOException or
                    // ObjectDisposedException ends it when the connection closes.
                    new Thread(() =>
                    {
                        try
                        {
                            var reader = new StreamReader(stream, new UTF8Encoding(false));
                            string line;
                            while ((line = reader.ReadLine()) != null)
                                received.Add(new Msg(line));
                        }
                        catch (IOException)
                        {
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                    }) { IsBackground = true }.Start();

                    // Client id 5, days 0, one server using the slave's connection string and a
                    // timeout of 600.
                    writer.WriteLine(Messages.Setup("5", 0, Messages.Server(server, Pg.SlaveOleDb, 600)).ToString());
                    Msg start = next(received, "NOTIFY_START", 20);
                    Msg complete = next(received, "NOTIFY_COMPLETE", 20);
                    Assert.Equal(new[] { "POS_AGGREGATOR", "5", server }, new[] { start.SourceType, start.SourceId, start.GetParam("server") });
                    // Compared as strings, in this order: Slave, EventCount, MasterCount,
                    // DetailCount, StatusLogCount, RestoreFromFail.
                    Assert.Equal(new[] { server, "2", "1", "2", "1", "0" }, new[] { complete.GetParam("Slave"), complete.GetParam("EventCount"),
                        complete.GetParam("MasterCount"), complete.GetParam("DetailCount"), complete.GetParam("StatusLogCount"), complete.GetParam("RestoreFromFail") });
                    Assert.Equal(2, Pg.CentralCount("pos_event", server));
                    Assert.Equal(2, Pg.CentralCount("pos_detail", server));

                    // One new slave event. The reply's EventCount of 1 and the central count going
                    // from 2 to 3 show that only the new row is copied.
                    Pg.Scalar(Pg.Slave, "INSERT INTO pos_event (terminal, event_type) VALUES ('T2', 'open')");
                    writer.WriteLine(new Msg("POS_AGGREGATOR", "5", "PULLDATA").ToString());
                    // the slave is due again only in 600 s
                    Assert.Equal("1", next(received, "NOTIFY_COMPLETE", 20).GetParam("EventCount"));
                    Assert.Equal(3, Pg.CentralCount("pos_event", server));

                    Assert.True(form.ContainsClient("5"));
                    // DELETE is expected to remove client 5 from the form. The check is polled
                    // every 100 ms for up to 10 s.
                    writer.WriteLine(new Msg("POS_AGGREGATOR", "5", "DELETE").ToString());
                    DateTime end = DateTime.Now.AddSeconds(10);
                    while (form.ContainsClient("5") && DateTime.Now < end)
                        Thread.Sleep(100);
                    Assert.False(form.ContainsClient("5"));
                }
            }
            finally
            {
                // The form belongs to the UI thread, so it is closed through Invoke, which needs a
                // created handle. Closing ends Application.Run, so Join can return.
                if (form != null && form.IsHandleCreated)
                    form.Invoke((Action)form.Close);
                ui.Join(TimeSpan.FromSeconds(10));
                listener.Stop();
            }
        }
    }
}
