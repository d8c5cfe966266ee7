/*
 * Tests PluginLoader, one shared Instance, against the built Protocols folder and a temporary
 * folder, and tests PosPluginWrapper against OldPlugin defined here. The assembly-level
 * PosPluginType attribute registers AttributedPlugin under a name other than the one its
 * GetPluginType returns, which shows which name the loader keeps. OldPlugin fills the list it is
 * handed and returns a code. That lets the tests check how the wrapper turns records into
 * DataReady events and the code into a PosError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ForwardContracts;
using MixForward;
using Xunit;

[assembly: PosPluginType("AttributeNamed", typeof(AttributedPlugin))]

/// <summary>
/// Its members do nothing; loading needs only the type and the assembly attribute that names it.
/// </summary>
public class AttributedPlugin : IPosPlugin2
{
    public string GetPluginType() { return "OwnName"; }
    public string GetFullDescription() { return "test"; }
    public void ProcessData(byte[] data, PluginAdditionalInfo info) { }
    public event EventHandler<PosErrorEventArgs> OnPosError;
    public event EventHandler<DataReadyEventArgs> OnDataReady;
    public event EventHandler<ResponseEventArgs> OnResponse;
}

/// <summary>MixForward's PluginLoader, as MainForm calls it, on the plug-ins in out/MixForward/Protocols.</summary>
public class PluginLoaderTests
{
    static readonly string Protocols = Path.Combine(MixForwardRun.Out, "Protocols");

    [Fact]
    public void PluginsAreNamedByGetPluginTypeIncludingInternalClasses()
    {
        PluginLoader.Instance.LoadPlugins(Protocols);

        Assert.True(PluginLoader.Instance.IsLoadedPlugin("MiniPosPlugin"));
        Assert.True(PluginLoader.Instance.IsLoadedPlugin("Numeron"));   // internal class Plugin
        Assert.Contains("ThermalPlugin", PluginLoader.Instance.GetLoadedPluginsTypes());
        Assert.Equal("NumeronPlugin.dll", PluginLoader.Instance.GetPluginFileInfo("Numeron").Name);
        // An unknown name gives null rather than an exception.
        Assert.Null(PluginLoader.Instance.GetPluginFileInfo("NoSuchPlugin"));
    }

    [Fact]
    public void AssemblyAttributeNamesThePluginAndOtherDllsAreReported()
    {
        string dir = Path.Combine(Path.GetTempPath(), "mixforward-loader-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // This test assembly carries AttributedPlugin and its attribute. The contracts DLL
            // beside it holds no plug-in and is expected in OnLoadError.
            File.Copy(typeof(AttributedPlugin).Assembly.Location, Path.Combine(dir, "Attributed.dll"));
            File.Copy(typeof(IPosPlugin).Assembly.Location, Path.Combine(dir, "ForwardContracts.dll"));
            var errors = new List<string>();
            LoadError onError = name => errors.Add(name);
            PluginLoader.Instance.OnLoadError += onError;
            try
            {
                PluginLoader.Instance.LoadPlugins(dir);
            }
            finally
            {
                // Removed in finally so later loads on the shared Instance do not add to this
                // list.
                PluginLoader.Instance.OnLoadError -= onError;
            }

            Assert.True(PluginLoader.Instance.IsLoadedPlugin("AttributeNamed"));
            // The attribute's name is used, and the name from GetPluginType is not registered.
            Assert.False(PluginLoader.Instance.IsLoadedPlugin("OwnName"));
            // Errors carry only the file name, and only the contracts DLL is reported.
            Assert.Equal(new[] { "ForwardContracts.dll" }, errors);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void EachTranslatorIsANewInstance()
    {
        PluginLoader.Instance.LoadPlugins(Protocols);

        object first = PluginLoader.Instance.GetPosTranslator("MiniPosPlugin");
        object second = PluginLoader.Instance.GetPosTranslator("MiniPosPlugin");

        Assert.IsAssignableFrom<IPosPlugin>(first);
        // Each call creates a new instance, so two translators share no state.
        Assert.NotSame(first, second);
    }

    [Fact]
    public void MissingFolderThrowsDirectoryNotFound()
    {
        Assert.Throws<DirectoryNotFoundException>(() => PluginLoader.Instance.LoadPlugins(Path.Combine(Protocols, "missing")));
    }
}

/// <summary>An old plug-in that adds its records to the list it is given and reports an error code.</summary>
class OldPlugin : IPosPlugin
{
    public long Code;

    class Ret : IReturnType
    {
        public long Code;
        public long Result() { return Code; }
        public string GetMessageError() { return "unreadable part"; }
        public object GetErrorForPos() { return null; }
        public object GetErrorData() { return null; }
    }

    /// <summary>
    /// Adds one XmlDocument record and one string record to the caller's list, then returns Code as
    /// the result whatever the input.
    /// </summary>
    public IReturnType Translate(object in_Val, ref List<KeyValuePair<string, object>> out_Val)
    {
        var xml = new XmlDocument();
        xml.LoadXml("<Event/>");
        out_Val.Add(new KeyValuePair<string, object>("T1", xml));
        out_Val.Add(new KeyValuePair<string, object>("T2", "text record"));
        return new Ret { Code = Code };
    }

    public string GetPluginType() { return "Old"; }
    public string GetFullDescription() { return "test"; }
    public event EventHandler<PosErrorEventArgs> OnPosError;
}

public class PosPluginWrapperTests
{
    [Fact]
    public void RecordsArePassedOnAndANonZeroResultIsReported()
    {
        // Code 3 is non-zero, so the wrapper must report an error as well as pass on the records.
        var wrapper = new PosPluginWrapper(new OldPlugin { Code = 3 });
        var records = new List<DataReadyEventArgs>();
        var errors = new List<Exception>();
        wrapper.OnDataReady += (s, e) => records.Add(e);
        wrapper.OnPosError += (s, e) => errors.Add(e.Data);

        wrapper.ProcessData(new byte[] { 1 }, new PluginAdditionalInfo());

        Assert.Equal(2, records.Count);
        // Records arrive in list order: the XmlDocument as XML, the string as Text.
        Assert.Equal("T1", records[0].Key);
        Assert.Equal("Event", records[0].XML.DocumentElement.Name);
        Assert.Equal("text record", records[1].Text);
        Assert.Single(errors);
        // The exception's message includes the text from GetMessageError.
        Assert.Contains("unreadable part", errors[0].Message);
    }
}
