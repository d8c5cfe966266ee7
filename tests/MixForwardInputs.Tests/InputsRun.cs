using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// MixForward.exe run as its user runs it, for one input type: a copy of out/MixForward in a
/// temporary folder with the given files of out/MixForward/Protocols (plug-ins and their data),
/// the given MixForward.exe.xml, `mono MixForward.exe` on the test's display with the given
/// environment. Disposing kills it and removes the folder.
/// </summary>
class InputsRun : IDisposable
{
    public static readonly string Repo = Path.GetFullPath(Path.Combine(MixForwardRun.Out, "..", ".."));

    public readonly string Dir = Path.Combine(Path.GetTempPath(), "mixforward-inputs-" + Guid.NewGuid().ToString("N"));
    readonly Process _process;

    public InputsRun(string config, string[] protocolFiles, IDictionary<string, string> environment = null)
    {
        Directory.CreateDirectory(Path.Combine(Dir, "Protocols"));
        foreach (string file in Directory.GetFiles(MixForwardRun.Out))
        {
            File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
        }
        foreach (string name in protocolFiles)
        {
            File.Copy(Path.Combine(MixForwardRun.Out, "Protocols", name), Path.Combine(Dir, "Protocols", name));
        }
        File.WriteAllText(Path.Combine(Dir, "MixForward.exe.xml"), config);

        var start = new ProcessStartInfo("mono", "MixForward.exe")
        {
            WorkingDirectory = Dir,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        if (environment != null)
        {
            foreach (KeyValuePair<string, string> pair in environment)
            {
                start.EnvironmentVariables[pair.Key] = pair.Value;
            }
        }
        _process = Process.Start(start);
        _process.OutputDataReceived += (s, e) => { };
        _process.ErrorDataReceived += (s, e) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    /// <summary>A configuration: input type and its settings (XML), the plug-in, forwards as id → port on 127.0.0.1.</summary>
    public static string Config(string inputPortType, string settings, string protocolName, params object[] forwards)
    {
        var text = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<mix_forward_configuration>\n");
        text.Append("  <InputPortType>" + inputPortType + "</InputPortType>\n");
        text.Append(settings + "\n");
        text.Append("  <ProtocolName>" + protocolName + "</ProtocolName>\n  <PingTime>1</PingTime>\n  <forwards>\n");
        for (int i = 0; i < forwards.Length; i += 2)
        {
            text.Append("    <forward id=\"" + forwards[i] + "\" ip=\"127.0.0.1\" port=\"" + forwards[i + 1] + "\" />\n");
        }
        return text.Append("  </forwards>\n</mix_forward_configuration>\n").ToString();
    }

    public bool HasExited
    {
        get { return _process.HasExited; }
    }

    /// <summary>Waits until the window log says the input server started; false if it did not or MixForward ended.</summary>
    public bool Started(string serverName)
    {
        return MixForwardRun.WaitUntil(() => WindowLog().Contains(serverName + ": start listeninig...OK") || HasExited) && !HasExited;
    }

    public string WindowLog()
    {
        return MixForwardRun.Read(Path.Combine(Dir, "MixForward.exe.LOG"));
    }

    public void Dispose()
    {
        try
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.WaitForExit(5000);
        }
        catch (InvalidOperationException)
        {
        }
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

/// <summary>An outside program run for a test (socat, a stand-in); Disposing kills it.</summary>
class Helper : IDisposable
{
    readonly Process _process;
    readonly StringBuilder _output = new StringBuilder();

    public Helper(string program, string arguments)
    {
        _process = Process.Start(new ProcessStartInfo(program, arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        });
        DataReceivedEventHandler keep = (s, e) => { lock (_output) { _output.AppendLine(e.Data); } };
        _process.OutputDataReceived += keep;
        _process.ErrorDataReceived += keep;
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    public string Output
    {
        get { lock (_output) { return _output.ToString(); } }
    }

    public static string Run(string program, string arguments)
    {
        using (var helper = new Helper(program, arguments))
        {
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
            _process.WaitForExit(5000);
        }
        catch (InvalidOperationException)
        {
        }
        _process.Dispose();
    }
}
