using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using ForwardContracts;
using MixForward;

/// <summary>
/// One plug-in as MixForward runs it: created by name by MixForward's PluginLoader from Protocols/,
/// wrapped in MixForward's PosPluginWrapper when it is an old IPosPlugin (as MainForm does), fed
/// through ProcessData with the info a TCP input hands on, its exceptions caught as
/// MainForm.processData catches them.
/// </summary>
class Chain
{
    public static readonly string Protocols = Path.Combine(Path.GetDirectoryName(typeof(IPosPlugin).Assembly.Location), "..", "MixForward", "Protocols");

    public readonly List<DataReadyEventArgs> Out = new List<DataReadyEventArgs>();
    public readonly List<byte[]> Replies = new List<byte[]>();
    public readonly List<Exception> Errors = new List<Exception>();
    public readonly PluginAdditionalInfo Info = new PluginAdditionalInfo { Address = IPAddress.Loopback };
    readonly IPosPlugin2 _plugin;

    static Chain() { PluginLoader.Instance.LoadPlugins(Protocols); }

    public Chain(string name, string terminal = null)
    {
        object obj = PluginLoader.Instance.GetPosTranslator(name);
        _plugin = obj as IPosPlugin2 ?? (IPosPlugin2)Activator.CreateInstance(typeof(PluginLoader).Assembly.GetType("MixForward.PosPluginWrapper"), obj);
        _plugin.OnDataReady += (s, e) => Out.Add(e);
        _plugin.OnResponse += (s, e) => Replies.Add(e.Data);
        _plugin.OnPosError += (s, e) => Errors.Add(e.Data);
        Info.Terminal = terminal;
    }

    public Chain Feed(byte[] data)
    {
        try { _plugin.ProcessData(data, Info); }
        catch (Exception e) { Errors.Add(e); }
        return this;
    }

    public Chain Feed(string text) => Feed(Encoding.ASCII.GetBytes(text));
}
