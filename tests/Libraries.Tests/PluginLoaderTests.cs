/*
 * Checks plug-in discovery in a temporary folder, into which the constructor copies the built
 * MiniPosPlugin.dll. The loader must find exactly one type implementing IBasePosPlugin. A .dll
 * file that is no assembly must raise one BadImageFormatException through OnError without stopping
 * the scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAREREX.Misc;
using ForwardContracts;
using Xunit;

/// <summary>
/// 007's generic PluginLoader on a folder holding a built plug-in DLL (and, for the error path, a
/// file that is no assembly).
/// </summary>
public class PluginLoaderTests : IDisposable
{
    /// <summary>
    /// Resolved from the folder of the assembly holding IBasePosPlugin: one level up, then into
    /// MixForward/Protocols.
    /// </summary>
    static readonly string Protocols = Path.Combine(Path.GetDirectoryName(typeof(IBasePosPlugin).Assembly.Location), "..", "MixForward", "Protocols");
    readonly string _dir = Path.Combine(Path.GetTempPath(), "pluginloader-" + Guid.NewGuid().ToString("N"));

    public PluginLoaderTests()
    {
        Directory.CreateDirectory(_dir);
        File.Copy(Path.Combine(Protocols, "MiniPosPlugin.dll"), Path.Combine(_dir, "MiniPosPlugin.dll"));
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    [Fact]
    public void FindsThePluginTypes()
    {
        var loader = new PluginLoader(_dir, false);
        var found = loader.GetPluginTypes<IBasePosPlugin>(null);
        Assert.Equal(new[] { "MiniPosPlugin.MiniPosPlugin" }, found.ConvertAll(t => t.FullName));
    }

    [Fact]
    public void ReportsAFileThatIsNoAssembly()
    {
        File.WriteAllText(Path.Combine(_dir, "Broken.dll"), "not an assembly");
        var loader = new PluginLoader(_dir, false);
        var errors = new List<Exception>();
        loader.OnError += (sender, e) => errors.Add(e.Data);
        var found = loader.GetPluginTypes<IBasePosPlugin>(null);
        Assert.IsType<BadImageFormatException>(Assert.Single(errors));
        // The valid plug-in is still found beside the broken file.
        Assert.Single(found);
    }
}
