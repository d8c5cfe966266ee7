/*
 * Exercises the serial-port helper against a loopback line. The constructor starts socat with a
 * raw pseudo-terminal linked into a per-test temporary folder, and cat on its other side echoes
 * each byte back. Each test opens the link through InitConnection, writes bytes and waits until a
 * callback sees them return. Dispose kills socat and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// ComHelper over a pseudo-terminal that socat holds open and whose other end echoes what it gets
/// (`EXEC:cat`). Mono's SerialPort.Open needs the modem-line shim from stubs/ in LD_PRELOAD.
/// </summary>
public class ComHelperTests : IDisposable
{
    readonly string _dir = Path.Combine(Path.GetTempPath(), "comhelper-" + Guid.NewGuid().ToString("N"));
    readonly string _tty;
    readonly Process _socat;

    public ComHelperTests()
    {
        Directory.CreateDirectory(_dir);
        _tty = Path.Combine(_dir, "tty");
        _socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + _tty + " EXEC:cat") { UseShellExecute = false });
        // socat creates the link on its own schedule, so the constructor polls for up to 5 s (50
        // tries of 100 ms).
        for (int i = 0; i < 50 && !File.Exists(_tty); i++) Thread.Sleep(100);
        Assert.True(File.Exists(_tty), "socat made no pty");
    }

    public void Dispose()
    {
        if (!_socat.HasExited) _socat.Kill();
        _socat.WaitForExit(5000);
        _socat.Dispose();
        Directory.Delete(_dir, true);
    }

    static void Open(ComPortNative.ComHelper com, string port)
    {
        com.InitConnection(port, 9600, 8, 0, 0, 0);
        // A status of 1 means the port opened; the message includes GetLastError so a failed open
        // reports its cause.
        Assert.True(com.GetCommUsbHidStatus() == 1, "open failed: " + com.GetLastError() + " (is the modem-line shim from stubs/ in LD_PRELOAD?)");
    }

    [Fact]
    public void OpenSendReceiveClose()
    {
        var com = new ComPortNative.ComHelper();
        var received = new List<byte>();
        var done = new ManualResetEventSlim();
        byte[] message = Encoding.ASCII.GetBytes("Hello over the line\r\n");
        com.OnProcessData += (length, data) =>
        {
            lock (received)
            {
                // Bytes can arrive in several chunks, and only the first length bytes of each
                // buffer count. They are therefore collected until the whole message length is
                // there, and only then is the wait released.
                received.AddRange(data.Take((int)length));
                if (received.Count >= message.Length) done.Set();
            }
        };
        Open(com, _tty);
        com.WriteMessage(message);
        Assert.True(done.Wait(5000), "nothing came back");
        com.CloseConnection();
        lock (received) Assert.Equal(message, received.ToArray());
        // After CloseConnection the status is 0 again, the same value a failed open gives.
        Assert.Equal(0, com.GetCommUsbHidStatus());
    }

    [Fact]
    public void FailedOpenGivesStatusAndError()
    {
        var com = new ComPortNative.ComHelper();
        com.InitConnection(Path.Combine(_dir, "missing"), 9600, 8, 0, 0, 0);
        Assert.Equal(0, com.GetCommUsbHidStatus());
        Assert.NotEqual("", com.GetLastError());
    }

    // SetPostData once ignored its argument and installed a callback that dropped the data.
    [Fact]
    public unsafe void SetPostDataCallbackGetsTheData()
    {
        var com = new ComPortNative.ComHelper();
        var done = new ManualResetEventSlim();
        string text = null;
        Open(com, _tty);
        com.SetPostData((length, buffer) =>
        {
            // buffer points to length raw bytes, read as 8-bit characters, which is why the method
            // is unsafe.
            text = new string((sbyte*)buffer, 0, (int)length);
            done.Set();
        });
        com.WriteMessage(Encoding.ASCII.GetBytes("X"));
        Assert.True(done.Wait(5000), "the callback got nothing");
        com.CloseConnection();
        Assert.Equal("X", text);
    }
}
