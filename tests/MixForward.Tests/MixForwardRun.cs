/*
 * Scaffolding for running MixForward as a separate process and talking to it over TCP.
 * MixForwardRun copies the built program and the chosen plug-in files into a fresh folder, writes
 * the configuration, starts it under mono through Helper and reads its window log. Device listens
 * where MixForward forwards to and records the data and connections it gets. Waits poll every 100
 * ms up to the shared 20 s Timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// MixForward.exe run as its user runs it: a copy of out/MixForward (with one plug-in in
/// Protocols/) in a temporary folder, the given MixForward.exe.xml beside it, `mono MixForward.exe`
/// on the test's display. Disposing kills it and removes the folder.
/// </summary>
class MixForwardRun : IDisposable
{
    /// <summary>
    /// The folder named MixForward beside the folder that holds the test assembly.
    /// </summary>
    public static readonly string Out = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(MixForwardRun).Assembly.Location), "..", "MixForward"));
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    public readonly string Dir = Path.Combine(Path.GetTempPath(), "mixforward-test-" + Guid.NewGuid().ToString("N"));
    readonly Helper _process;

    /// <param name="protocolFiles">files of out/MixForward/Protocols to copy (plug-ins and their data); MiniPosPlugin.dll when none</param>
    public MixForwardRun(string config, string[] protocolFiles = null, IDictionary<string, string> environment = null)
    {
        Directory.CreateDirectory(Path.Combine(Dir, "Protocols"));
        // Only top-level files are copied; Protocols is filled below with just the requested
        // files.
        foreach (string file in Directory.GetFiles(Out))
        {
            File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
        }
        foreach (string name in protocolFiles ?? new[] { "MiniPosPlugin.dll" })
        {
            File.Copy(Path.Combine(Out, "Protocols", name), Path.Combine(Dir, "Protocols", name));
        }
        File.WriteAllText(Path.Combine(Dir, "MixForward.exe.xml"), config);
        _process = new Helper("mono", "MixForward.exe", Dir, environment);
    }

    public bool HasExited
    {
        get { return _process.HasExited; }
    }

    /// <summary>Waits until the window log says the input server started; false if it did not or MixForward ended.</summary>
    public bool Started(string serverName)
    {
        // Stops waiting as soon as the process ends, and then reports false even if the line
        // appeared.
        return WaitUntil(() => WindowLog().Contains(serverName + ": start listeninig...OK") || HasExited) && !HasExited;
    }

    public static string Config(string inputPortType, int serverPort, int forwardPort, int allPort, int logFileMaxSize = 5242880, string protocol = "MiniPosPlugin")
    {
        // Uses ServerPort and LogFileMaxSize as the input settings, with two forwards: "POS7" to
        // forwardPort and "*" to allPort.
        return Config(inputPortType, "  <ServerPort>" + serverPort + "</ServerPort>\n  <LogFileMaxSize>" + logFileMaxSize + "</LogFileMaxSize>",
            protocol, "POS7", forwardPort, "*", allPort);
    }

    /// <summary>A configuration: input type and its settings (XML), the plug-in, forwards as id → port on 127.0.0.1.</summary>
    public static string Config(string inputPortType, string settings, string protocolName, params object[] forwards)
    {
        var text = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<mix_forward_configuration>\n");
        text.Append("  <InputPortType>" + inputPortType + "</InputPortType>\n");
        text.Append(settings + "\n");
        text.Append("  <ProtocolName>" + protocolName + "</ProtocolName>\n  <PingTime>1</PingTime>\n  <forwards>\n");
        // forwards alternates id and port and is read in pairs. For example, ("POS7", 9001, "*",
        // 9002) gives two forward elements, and an odd count throws IndexOutOfRangeException at
        // the last id.
        for (int i = 0; i < forwards.Length; i += 2)
        {
            text.Append("    <forward id=\"" + forwards[i] + "\" ip=\"127.0.0.1\" port=\"" + forwards[i + 1] + "\" />\n");
        }
        return text.Append("  </forwards>\n</mix_forward_configuration>\n").ToString();
    }

    /// <summary>The window log (both rolled files), as far as written.</summary>
    public string WindowLog()
    {
        var text = new StringBuilder();
        // The rolled file .LOG.1 is read as well as the current .LOG, so a line is still found
        // after a roll has moved it out of the current file.
        foreach (string name in new[] { "MixForward.exe.LOG.1", "MixForward.exe.LOG" })
        {
            text.Append(Read(Path.Combine(Dir, name)));
        }
        return text.ToString();
    }

    public static string Read(string path)
    {
        try
        {
            // Sharing ReadWrite and Delete lets the log be read while MixForward writes, rolls or
            // removes it. A file that does not exist yet throws an IOException and reads as empty.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        catch (IOException)
        {
            return string.Empty;
        }
    }

    public static bool WaitUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed < Timeout)
        {
            if (condition())
            {
                return true;
            }
            Thread.Sleep(100);
        }
        // One last check after the time is up, so a condition that became true during the final
        // sleep still counts.
        return condition();
    }

    /// <summary>A TCP connection to MixForward's input, tried until it listens.</summary>
    public TcpClient ConnectTerminal(int port)
    {
        TcpClient client = null;
        Xunit.Assert.True(WaitUntil(() =>
        {
            try
            {
                // Each try uses a new TcpClient, and the one whose Connect failed is closed.
                client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return true;
            }
            catch (SocketException)
            {
                client.Close();
                // Returning HasExited ends the wait early when MixForward has died, and the check
                // after the wait then fails the assertion.
                return _process.HasExited;
            }
        }) && !_process.HasExited, "MixForward does not listen on " + port);
        return client;
    }

    public void Dispose()
    {
        _process.Dispose();
        try
        {
            Directory.Delete(Dir, true);
        }
        catch (IOException)
        {
        }
    }
}

/// <summary>A forward device: accepts MixForward's connections on 127.0.0.1 and keeps what arrives.</summary>
class Device : IDisposable
{
    readonly TcpListener _listener;
    readonly StringBuilder _received = new StringBuilder();
    readonly List<TcpClient> _clients = new List<TcpClient>();
    readonly Thread _thread;
    /// <summary>
    /// Counts the reader threads that have finished, whether their stream ended or failed. It is
    /// guarded by the _clients lock together with the list.
    /// </summary>
    int _closed;

    public Device(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        _thread = new Thread(accept) { IsBackground = true };
        _thread.Start();
    }

    public int Connections
    {
        get { lock (_clients) { return _clients.Count; } }
    }

    /// <summary>Connections MixForward has not closed.</summary>
    public int Open
    {
        // Accepted minus finished: 3 accepted connections with 1 closed by MixForward gives 2.
        get { lock (_clients) { return _clients.Count - _closed; } }
    }

    public string Received
    {
        get { lock (_received) { return _received.ToString(); } }
    }

    void accept()
    {
        try
        {
            while (true)
            {
                // Stop in Dispose makes AcceptTcpClient throw, and the empty catch turns that into
                // the end of this thread.
                TcpClient client = _listener.AcceptTcpClient();
                lock (_clients)
                {
                    _clients.Add(client);
                }
                new Thread(() => read(client)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
        }
    }

    void read(TcpClient client)
    {
        try
        {
            var buffer = new byte[8192];
            NetworkStream stream = client.GetStream();
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                lock (_received)
                {
                    _received.Append(Encoding.UTF8.GetString(buffer, 0, n));
                }
            }
        }
        catch (Exception)
        {
        }
        // Reached both at end of stream and after an error, so Open counts both kinds of ending.
        lock (_clients)
        {
            _closed++;
        }
    }

    public void Dispose()
    {
        _listener.Stop();
        lock (_clients)
        {
            foreach (TcpClient client in _clients)
            {
                // Closing each client ends its blocked Read, which lets its reader thread finish.
                client.Close();
            }
        }
    }
}

/// <summary>An outside program run for a test (socat, a stand-in); Disposing kills it.</summary>
class Helper : IDisposable
{
    readonly Process _process;
    readonly StringBuilder _output = new StringBuilder();

    public Helper(string program, string arguments, string workingDirectory = null, IDictionary<string, string> environment = null)
    {
        var start = new ProcessStartInfo(program, arguments)
        {
            WorkingDirectory = workingDirectory ?? string.Empty,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        if (environment != null)
        {
            foreach (KeyValuePair<string, string> pair in environment)
            {
                // The start info begins with this process's environment, so these entries add to
                // it or override it.
                start.EnvironmentVariables[pair.Key] = pair.Value;
            }
        }
        _process = Process.Start(start);
        // Output and error lines go into one buffer in arrival order, under a lock because the two
        // events can fire on different threads. At end of stream e.Data is null, and AppendLine
        // then adds an empty line.
        DataReceivedEventHandler keep = (s, e) => { lock (_output) { _output.AppendLine(e.Data); } };
        _process.OutputDataReceived += keep;
        _process.ErrorDataReceived += keep;
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public bool HasExited
    {
        get { return _process.HasExited; }
    }

    public string Output
    {
        get { lock (_output) { return _output.ToString(); } }
    }

    public static string Run(string program, string arguments)
    {
        using (var helper = new Helper(program, arguments))
        {
            // If the timed wait succeeds, the untimed WaitForExit also waits until the redirected
            // output has been drained, so Output is complete. A program still running after 10 s
            // returns what was captured so far and is killed by Dispose.
            if (helper._process.WaitForExit(10000))
            {
                helper._process.WaitForExit();
            }
            return helper.Output.Trim();
        }
    }

    public void Dispose()
    {
        try
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            // Kill or the wait can throw InvalidOperationException when the process ends in
            // between, and the catch lets the Process object still be released below.
            _process.WaitForExit(5000);
        }
        catch (InvalidOperationException)
        {
        }
        _process.Dispose();
    }
}
