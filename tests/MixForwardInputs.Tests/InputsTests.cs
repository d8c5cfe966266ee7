/*
 * Runs MixForward.exe with its serial, message-queue, plug-in and web-service inputs and checks
 * what Device listeners receive and what the logs say. One more test drives the REST plug-in
 * through reflection, with no program running. The far end comes from several sources: a
 * pseudo-terminal pair made by a helper process, private MSMQ queues made and deleted per test, a
 * Python stub given a folder with metadata.xml and events.xml, a bare TcpListener, and a WebClient
 * posting JSON. Each test uses its own ports and a GUID-named folder or queue, removed in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Messaging;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// MixForward.exe with its RS232, MSMQ, PLUGIN and WEBSERVICE inputs: data sent as a terminal
/// sends it reaches the forward devices through the configured plug-in.
/// </summary>
public class InputsTests
{
    const string Event100 = "SVC1;1;20260101120000;POS7;12;Ivan;1;100;55.00;\n";

    [Fact]
    public void Rs232LineReachesItsDeviceAndGetsATerminalLog()
    {
        string dir = Path.Combine(Path.GetTempPath(), "mixforward-pty-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Paths of two links the helper process creates, one to each end of the pseudo-terminal
        // pair.
        string terminalEnd = Path.Combine(dir, "terminal"), programEnd = Path.Combine(dir, "program");
        try
        {
            using (var pos7 = new Device(17111))
            using (var pty = new Helper("socat", "pty,raw,echo=0,link=" + programEnd + " pty,raw,echo=0,link=" + terminalEnd))
            {
                // The links exist only once the helper has made the pair, so the test waits for
                // both before using them.
                Assert.True(MixForwardRun.WaitUntil(() => File.Exists(programEnd) && File.Exists(terminalEnd)), "no pty pair: " + pty.Output);
                // readlink -f resolves the program's link to the real device path, which names
                // both the server and the terminal log.
                string port = Helper.Run("readlink", "-f " + programEnd);   // e.g. /dev/pts/3
                string settings = "  <RS232_settings PortName=\"" + port + "\" BaudRate=\"9600\" DtrEnable=\"1\" RtsEnable=\"1\" />";
                // LD_PRELOAD loads the repository's modem-line library into the program's process,
                // since the settings enable DTR and RTS on a pseudo-terminal.
                var shim = new Dictionary<string, string> { { "LD_PRELOAD", Path.Combine(InputsRun.Repo, "out", "libmodemlines.so") } };

                using (var run = new MixForwardRun(MixForwardRun.Config("RS232", settings, "MiniPosPlugin", "POS7", 17111), new[] { "MiniPosPlugin.dll" }, shim))
                {
                    Assert.True(run.Started("'RS232' server at port " + port), run.WindowLog());
                    // Writing to the terminal end delivers the bytes to the program's end; closing
                    // this stream leaves the pair itself open.
                    using (var terminal = new FileStream(terminalEnd, FileMode.Open, FileAccess.Write))
                    {
                        byte[] data = Encoding.ASCII.GetBytes(Event100);
                        terminal.Write(data, 0, data.Length);
                    }

                    Assert.True(MixForwardRun.WaitUntil(() => pos7.Received.Contains("<DocId>100</DocId>")), "forwarded: " + pos7.Received + run.WindowLog());
                    // Slashes in the device path become underscores, so /dev/pts/3 gives
                    // MixForward.exe.Client.RS232._dev_pts_3.LOG.
                    string log = Path.Combine(run.Dir, "MixForward.exe.Client.RS232." + port.Replace('/', '_') + ".LOG");
                    Assert.True(File.Exists(log), "no terminal log " + log);

                    // The other end hangs up: the port's client is disconnected.
                    pty.Dispose();
                    Assert.True(MixForwardRun.WaitUntil(() => run.WindowLog().Contains("Disconnected client from " + port)), run.WindowLog());
                }
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    static string RetalixMessage(string item)
    {
        // The event's header names terminal 9, while the queue settings map the queue to T1.
        string ev = "<StorePoint-PositiveEvent><EventHeader Terminal=\"9\" TransactionType=\"1\" Status=\"0\"/>"
            + "<Params><Param Name=\"Item Name\" Value=\"" + item + "\"/></Params></StorePoint-PositiveEvent>";
        // The event XML is UTF-8 encoded, then placed as Base64 inside MESSAGE, with an empty
        // SIGNATURE.
        return "<MSMQ_MSG><MESSAGE>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(ev)) + "</MESSAGE><SIGNATURE/></MSMQ_MSG>";
    }

    static void Send(string path, string item)
    {
        using (var queue = new MessageQueue(path))
        {
            // The envelope is written as UTF-16 bytes through BodyStream, so no message formatter
            // wraps it.
            queue.Send(new Message { BodyStream = new MemoryStream(Encoding.Unicode.GetBytes(RetalixMessage(item))) });
        }
    }

    static int Count(string text, string part)
    {
        // Counts non-overlapping occurrences by how much shorter the text gets without them. For
        // example, two 13-character <SpecialData> tags shorten it by 26, and 26 / 13 gives 2.
        return (text.Length - text.Replace(part, "").Length) / part.Length;
    }

    static string MsmqSettings(string path, bool deleteMessages, bool noTimeFilter)
    {
        // One queue mapped to terminal T1; the two flags are written as lowercase true or false.
        return "  <MSMQ_settings ReconnectTimeout=\"1000\" DeleteMessages=\"" + (deleteMessages ? "true" : "false") + "\" NoTimeFilter=\""
            + (noTimeFilter ? "true" : "false") + "\">\n    <Queue Path=\"" + path + "\" Terminal=\"T1\" />\n  </MSMQ_settings>";
    }

    [Fact]
    public void MsmqMessagesGoOneByOneToTheQueueTerminal()
    {
        // A GUID-named private queue keeps tests apart, and the finally block deletes it even when
        // an assertion fails.
        string path = @".\private$\mfinputs" + Guid.NewGuid().ToString("N");
        MessageQueue.Create(path);
        try
        {
            using (var t1 = new Device(17121))
            using (var run = new MixForwardRun(MixForwardRun.Config("MSMQ", MsmqSettings(path, true, true), "RetalixMSMQ", "T1", 17121), new[] { "RetalixMSMQPlugin.dll", "RetalixMSMQPlugin.dll.config" }))
            {
                // HasExited ends the wait early if the program quits, so the failure shows the
                // window log at once.
                Assert.True(MixForwardRun.WaitUntil(() => run.WindowLog().Contains("Connected client at " + path) || run.HasExited), run.WindowLog());
                Send(path, "Cola");
                Send(path, "Tea");

                // RetalixMSMQ sends each message as one block to the terminal of its header, here the queue's.
                Assert.True(MixForwardRun.WaitUntil(() => Count(t1.Received, "<SpecialData>") == 2), "forwarded: " + t1.Received + run.WindowLog());
                using (var queue = new MessageQueue(path))
                {
                    // DeleteMessages is true, so both messages were taken off the queue and Peek
                    // times out with an exception.
                    Assert.Throws<MessageQueueException>(() => queue.Peek(TimeSpan.FromMilliseconds(500)));
                }
            }
        }
        finally
        {
            MessageQueue.Delete(path);
        }
    }

    [Fact]
    public void MsmqPeekedMessagesGoOnceAndOlderOnesAreFilteredByTime()
    {
        string path = @".\private$\mfinputs" + Guid.NewGuid().ToString("N");
        MessageQueue.Create(path);
        try
        {
            // Stale is sent before the program starts; with NoTimeFilter false it must be filtered
            // out as older.
            Send(path, "Stale");
            Thread.Sleep(1100);   // sent times carry whole seconds
            using (var t1 = new Device(17151))
            using (var run = new MixForwardRun(MixForwardRun.Config("MSMQ", MsmqSettings(path, false, false), "RetalixMSMQ", "T1", 17151), new[] { "RetalixMSMQPlugin.dll", "RetalixMSMQPlugin.dll.config" }))
            {
                Assert.True(MixForwardRun.WaitUntil(() => run.WindowLog().Contains("Connected client at " + path) || run.HasExited), run.WindowLog());
                // A second whole-second gap puts Cola's sent time clearly after the program's
                // start.
                Thread.Sleep(1100);
                Send(path, "Cola");

                Assert.True(MixForwardRun.WaitUntil(() => Count(t1.Received, "<SpecialData>") > 0), "forwarded: " + t1.Received + run.WindowLog());
                Thread.Sleep(2000);   // several walks of the queue
                // Exactly one block after several walks: Cola was sent once and Stale not at all.
                Assert.Equal(1, Count(t1.Received, "<SpecialData>"));
                using (var queue = new MessageQueue(path))
                {
                    // Both are left in the queue.
                    Assert.NotNull(queue.Receive(TimeSpan.FromSeconds(2)));
                    Assert.NotNull(queue.Receive(TimeSpan.FromSeconds(2)));
                }
            }
        }
        finally
        {
            MessageQueue.Delete(path);
        }
    }

    /// <summary>
    /// Two event types in one group; orderDeleted carries only the terminal attribute, while
    /// orderPaid also has a sum.
    /// </summary>
    const string Metadata = "<groupsList><groups><group><id>orders</id><name>Orders</name>"
        + "<type><id>orderPaid</id><name>Order paid</name><attribute><id>terminal</id><name>Terminal</name></attribute><attribute><id>sum</id><name>Sum</name></attribute></type>"
        + "<type><id>orderDeleted</id><name>Order deleted</name><attribute><id>terminal</id><name>Terminal</name></attribute></type>"
        + "</group></groups></groupsList>";

    /// <summary>
    /// e1 is an orderPaid for terminal T1 and e2 an orderDeleted for T2. No forward is configured
    /// for T2, so e2 is expected only at the catch-all.
    /// </summary>
    const string Events = "<events>"
        + "<event><id>e1</id><date>2026-12-14T10:00:00.000</date><type>orderPaid</type><attribute><name>terminal</name><value>T1</value></attribute><attribute><name>sum</name><value>55.00</value></attribute></event>"
        + "<event><id>e2</id><date>2026-12-14T10:01:00.000</date><type>orderDeleted</type><attribute><name>terminal</name><value>T2</value></attribute></event>"
        + "</events>";

    [Fact]
    public void PluginIikoRestEventsReachTheirTerminals()
    {
        string data = Path.Combine(Path.GetTempPath(), "mixforward-rest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "metadata.xml"), Metadata);
        File.WriteAllText(Path.Combine(data, "events.xml"), Events);
        string stub = Path.Combine(InputsRun.Repo, "stubs", "IikoRestServer", "iiko_rest_server.py");
        // The login and password match the ones the stub is started with.
        string settings = "  <PluginSettings><BaseURL>http://127.0.0.1:17130/resto/api</BaseURL><Login>cashier</Login>"
            + "<Password>secret</Password><RequestInterval>300</RequestInterval></PluginSettings>";
        try
        {
            using (var rest = new Helper("python3", stub + " --port 17130 --login cashier --password secret --data " + data))
            using (var t1 = new Device(17131))
            using (var all = new Device(17132))
            {
                // The stub's output contains 'listening' once it is ready, so the program starts
                // only after that.
                Assert.True(MixForwardRun.WaitUntil(() => rest.Output.Contains("listening")), rest.Output);
                using (var run = new MixForwardRun(MixForwardRun.Config("PLUGIN", settings, "IikoREST", "T1", 17131, "*", 17132), new[] { "IikoRESTPlugin.dll", "IikoEvents.xslt" }))
                {
                    Assert.True(MixForwardRun.WaitUntil(() => all.Received.Contains("<EventId>e2</EventId>")), "forwarded: " + all.Received + rest.Output + run.WindowLog());
                    Assert.Contains("<FunctionName>orderPaid</FunctionName>", t1.Received);
                    Assert.Contains("<terminal>T1</terminal>", t1.Received);
                    // e2 belongs to T2, so T1's device must not see it.
                    Assert.DoesNotContain("e2", t1.Received);
                }
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void PluginIikoRestPollRunningAtStopStartsNoOther()
    {
        // A bare listener on the plug-in's port accepts the poll but never answers, so the poll is
        // still waiting when Stop is called.
        var rest = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 17133);
        rest.Start();
        try
        {
            // IikoREST as PluginServer drives it: Setup, Start, and Stop while a poll waits for its answer.
            Type type = System.Reflection.Assembly.LoadFrom(Path.Combine(MixForwardRun.Out, "Protocols", "IikoRESTPlugin.dll")).GetType("IikoRESTPlugin.Plugin");
            // The true argument lets Activator use a non-public constructor.
            object plugin = Activator.CreateInstance(type, true);
            // Invokes a public method by name; an exception thrown inside it arrives wrapped in
            // TargetInvocationException.
            Func<string, object[], object> call = (name, args) => type.GetMethod(name).Invoke(plugin, args);
            call("Setup", new object[] { "<PluginSettings><BaseURL>http://127.0.0.1:17133/resto/api</BaseURL><Login>cashier</Login>"
                + "<Password>secret</Password><RequestInterval>100</RequestInterval></PluginSettings>" });
            call("Start", null);
            var poll = rest.AcceptTcpClientAsync();
            Assert.True(poll.Wait(MixForwardRun.Timeout), "no poll");
            call("Stop", null);
            poll.Result.Close();   // the poll fails and ends
            Thread.Sleep(1000);
            // Pending is false only if no new connection attempt arrived in the second after Stop.
            Assert.False(rest.Pending(), "polled after Stop");
            call("Dispose", null);
        }
        finally
        {
            rest.Stop();
        }
    }

    [Fact]
    public void WebServiceJsonPostReachesTheDeviceAndIsAnswered()
    {
        using (var all = new Device(17141))
        // LANG=C: a code page other than UTF-8 (ASCII under Mono), as Windows' ANSI code page.
        using (var run = new MixForwardRun(MixForwardRun.Config("WEBSERVICE", "  <ServerPort>17140</ServerPort>", "JsonPlugin", "*", 17141), new[] { "JsonPlugin.dll" },
            new Dictionary<string, string> { { "LANG", "C" } }))
        {
            Assert.True(run.Started("'WEBSERVICE' server at port 17140"), run.WindowLog());

            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The JSON escapes carry three Cyrillic letters, which the device must receive
                // intact even though the program runs with LANG=C.
                string answer = client.UploadString("http://127.0.0.1:17140/PosEvent", "{\"Item\":\"Cola\",\"Name\":\"\\u0427\\u0430\\u0439\"}");
                Assert.Contains("\"Success\":true", answer);
            }

            Assert.True(MixForwardRun.WaitUntil(() => all.Received.Contains("<Item>Cola</Item>")), "forwarded: " + all.Received + run.WindowLog());
            // The XML declares utf-8 and is sent so.
            Assert.True(MixForwardRun.WaitUntil(() => all.Received.Contains("<Name>Чай</Name>")), "forwarded: " + all.Received);
            // The program is still running after handling the request.
            Assert.False(run.HasExited);
        }
    }
}
