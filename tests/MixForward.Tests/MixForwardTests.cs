/*
 * Runs MixForward.exe end to end through MixForwardRun and polls with WaitUntil for what Device
 * listeners on loopback ports receive and what the logs say. Each test uses its own block of
 * ports, so no two tests share a terminal or forward port. Events are semicolon-separated lines.
 * The fourth field names the terminal, and the eighth comes back as DocId in the forwarded XML,
 * which is how the tests judge arrival. The last test calls ServerFactory directly, with no
 * program started.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MixForward;
using Xunit;

/// <summary>MixForward.exe: terminal → plug-in → forward devices, replies back to the terminal, its logs.</summary>
public class MixForwardTests
{
    /// <summary>
    /// The two events differ in the third and eighth fields. Each is 48 bytes including the
    /// newline, 96 together.
    /// </summary>
    const string Event100 = "SVC1;1;20260101120000;POS7;12;Ivan;1;100;55.00;\n";
    const string Event101 = "SVC1;1;20260101120100;POS7;12;Ivan;1;101;12.00;\n";

    /// <summary>
    /// True once both DocId elements appear anywhere in a device's collected text; order and
    /// repeats are not checked.
    /// </summary>
    static bool HasBoth(string received)
    {
        return received.Contains("<DocId>100</DocId>") && received.Contains("<DocId>101</DocId>");
    }

    [Fact]
    public void TcpTerminalEventsReachTheirDeviceAndTheCatchAll()
    {
        using (var pos7 = new Device(17011))
        using (var all = new Device(17012))
        using (var run = new MixForwardRun(MixForwardRun.Config("TCP", 17010, 17011, 17012)))
        {
            Assert.True(MixForwardRun.WaitUntil(() => pos7.Connections > 0 && all.Connections > 0), "forwards not connected");
            Assert.True(run.Started("'TCP' server at port 17010"), "not started: " + run.WindowLog());
            // Clients that reset as soon as they connect stop no accepting.
            for (int i = 0; i < 3; i++)
            {
                // LingerState with a zero timeout makes the socket reset the connection when
                // disposed instead of closing it normally. The server therefore sees three
                // connections aborted right after they were made, before the real terminal
                // connects.
                using (var reset = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { LingerState = new LingerOption(true, 0) })
                {
                    reset.Connect(IPAddress.Loopback, 17010);
                }
            }
            using (TcpClient terminal = run.ConnectTerminal(17010))
            {
                Thread.Sleep(300);
                // Both events go out in a single write, so the program has to separate two lines
                // from one block of bytes.
                byte[] data = Encoding.ASCII.GetBytes(Event100 + Event101);
                terminal.GetStream().Write(data, 0, data.Length);

                Assert.True(MixForwardRun.WaitUntil(() => HasBoth(pos7.Received) && HasBoth(all.Received)), "forwarded: " + pos7.Received + "|" + all.Received);
                // A result keyed '*' reaches the catch-all once.
                data = Encoding.ASCII.GetBytes(Event100.Replace("POS7", "*").Replace(";100;", ";102;"));
                terminal.GetStream().Write(data, 0, data.Length);
                Assert.True(MixForwardRun.WaitUntil(() => all.Received.Contains("<DocId>102</DocId>")), "not forwarded: " + all.Received);
                Thread.Sleep(500);
                // Splitting on the marker gives one more piece than there are copies, so 2 pieces
                // means DocId 102 arrived exactly once. The half-second pause gives a second copy
                // time to show up before the count.
                Assert.Equal(2, all.Received.Split(new[] { "<DocId>102</DocId>" }, StringSplitOptions.None).Length);
            }
            Assert.Contains("<PosId>POS7</PosId>", pos7.Received);
        }
    }

    [Fact]
    public void UdpTerminalEventsReachTheirDeviceAndTheCatchAll()
    {
        using (var pos7 = new Device(17021))
        using (var all = new Device(17022))
        using (var run = new MixForwardRun(MixForwardRun.Config("UDP", 17020, 17021, 17022)))
        using (var terminal = new UdpClient())
        {
            Assert.True(MixForwardRun.WaitUntil(() => pos7.Connections > 0 && all.Connections > 0), "forwards not connected");
            Assert.True(run.Started("'UDP' server at port 17020"), "not started: " + run.WindowLog());

            terminal.Send(new byte[0], 0, new IPEndPoint(IPAddress.Loopback, 17020));   // an empty datagram stops no receiving
            byte[] data = Encoding.ASCII.GetBytes(Event100 + Event101);
            terminal.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 17020));

            Assert.True(MixForwardRun.WaitUntil(() => HasBoth(pos7.Received) && HasBoth(all.Received)), "forwarded: " + pos7.Received + "|" + all.Received);
        }
    }

    [Fact]
    public void OnlyTheDownDeviceIsReportedUnconnected()
    {
        // POS7's device (port 17051) is down; the catch-all gets the data and must not be reported.
        using (var all = new Device(17052))
        using (var run = new MixForwardRun(MixForwardRun.Config("TCP", 17050, 17051, 17052)))
        {
            Assert.True(MixForwardRun.WaitUntil(() => all.Connections > 0), "catch-all not connected");
            using (TcpClient terminal = run.ConnectTerminal(17050))
            {
                Thread.Sleep(300);
                byte[] data = Encoding.ASCII.GetBytes(Event100);
                terminal.GetStream().Write(data, 0, data.Length);

                Assert.True(MixForwardRun.WaitUntil(() => all.Received.Contains("<DocId>100</DocId>")), "forwarded: " + all.Received);
                // Polled because the report can be logged after the catch-all already has the
                // event. It names the down device's address and the terminal it serves.
                Assert.True(MixForwardRun.WaitUntil(() => run.WindowLog().Contains("No connection with 127.0.0.1:17051 for terminal 'POS7'")), run.WindowLog());
            }
            // Checked against the whole window log after the terminal is closed: no unconnected
            // report may name the catch-all's '*' terminal.
            Assert.DoesNotContain("for terminal '*'", run.WindowLog());
        }
    }

    [Fact]
    public void ReusedForwardIdClosesTheReplacedConnection()
    {
        using (var first = new Device(17061))
        using (var pos7 = new Device(17062))
        using (var run = new MixForwardRun(MixForwardRun.Config("TCP", "  <ServerPort>17060</ServerPort>", "MiniPosPlugin", "POS7", 17061, "POS7", 17062)))
        {
            Assert.True(MixForwardRun.WaitUntil(() => pos7.Connections > 0), "forward not connected");
            Thread.Sleep(500);
            // Open must fall to zero on the device at 17061, meaning the connection to the
            // replaced POS7 forward was closed rather than kept alongside the new one.
            Assert.True(MixForwardRun.WaitUntil(() => first.Open == 0), "the replaced forward is still connected");
        }
    }

    [Fact]
    public void TerminalLogRollsToBakAtLogFileMaxSize()
    {
        using (var pos7 = new Device(17031))
        using (var all = new Device(17032))
        using (var run = new MixForwardRun(MixForwardRun.Config("TCP", 17030, 17031, 17032, 60)))
        {
            Assert.True(MixForwardRun.WaitUntil(() => pos7.Connections > 0 && all.Connections > 0), "forwards not connected");
            using (TcpClient terminal = run.ConnectTerminal(17030))
            {
                Thread.Sleep(300);
                byte[] data = Encoding.ASCII.GetBytes(Event100 + Event101);
                terminal.GetStream().Write(data, 0, data.Length);

                // The terminal log is named by the client's address and port, and the client's
                // port as the program sees it is this socket's local port.
                string id = ((IPEndPoint)terminal.Client.LocalEndPoint).Port.ToString();
                string log = Path.Combine(run.Dir, "MixForward.exe.Client.TCP.127.0.0.1_" + id + ".LOG");
                Assert.True(MixForwardRun.WaitUntil(() => MixForwardRun.Read(log + ".BAK") == Event100 + Event101), "no backup of " + log);
                Assert.True(File.Exists(log));
                Assert.True(MixForwardRun.WaitUntil(() => HasBoth(all.Received)));
            }
            // The window log rolls at the same size.
            Assert.True(File.Exists(Path.Combine(run.Dir, "MixForward.exe.LOG.1")));
        }
    }

    [Fact]
    public void PluginReplyGoesBackToTheTerminal()
    {
        using (var pos7 = new Device(17041))
        using (var all = new Device(17042))
        using (var run = new MixForwardRun(MixForwardRun.Config("TCP", 17040, 17041, 17042, protocol: "ScheidtBachmann"), new[] { "ScheidtBachmannPlugin.dll" }))
        {
            Assert.True(MixForwardRun.WaitUntil(() => pos7.Connections > 0 && all.Connections > 0), "forwards not connected");
            using (TcpClient terminal = run.ConnectTerminal(17040))
            {
                Thread.Sleep(300);
                NetworkStream stream = terminal.GetStream();
                stream.ReadTimeout = (int)MixForwardRun.Timeout.TotalMilliseconds;
                stream.WriteByte(0x05);   // ENQ, answered with DLE '0'

                var reply = new byte[2];
                int n = 0;
                // TCP may deliver the two reply bytes in separate reads, so the loop reads until
                // both are in. A zero-byte read means the connection was closed.
                while (n < 2)
                {
                    int read = stream.Read(reply, n, 2 - n);
                    Assert.True(read > 0, "connection closed");
                    n += read;
                }
                Assert.Equal(new byte[] { 0x10, 0x30 }, reply);
            }
        }
    }

    [Fact]
    public void ConfigurationWithoutInputPortTypeGetsTcp()
    {
        // InputPortType is left unset, so its default is what CreateServer gets. The ref argument
        // receives the type the factory chose, here TCP.
        var config = new MixForwardConfig { ServerPort = 17099 };
        string portType = config.InputPortType;

        IServer server = ServerFactory.CreateServer(config, ref portType);

        Assert.Equal("TCP", portType);
        Assert.Equal("'TCP' server at port 17099", server.Name);
    }
}
