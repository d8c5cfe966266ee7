/*
 * Loads each listed plug-in's DLL, creates its own CPatStr through reflection (non-public
 * constructors allowed), sets the pattern "AB" and feeds "ABBAB" one byte at a time. Find must be
 * true only on each byte that completes a match.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

/// <summary>The plug-ins' own copies of the byte-stream matcher CPatStr, fed one byte at a time.</summary>
public class StreamProcessorTests
{
    [Theory]
    [InlineData("BC4000Plugin"), InlineData("CalbeTec"), InlineData("SimphonyPlugin"), InlineData("SplitterPlugin")]
    public void CPatStrStartsAfreshAfterAMatch(string assembly)
    {
        var type = Assembly.LoadFrom(Path.Combine(Chain.Protocols, assembly + ".dll")).GetType("ForwardCommon.StreamProcessor.CPatStr");
        object finder = Activator.CreateInstance(type, true);
        type.GetMethod("Set").Invoke(finder, new object[] { Encoding.ASCII.GetBytes("AB") });
        // Select is lazy, so Find runs once per byte, in order, when Assert.Equal enumerates the
        // results.
        var hits = Encoding.ASCII.GetBytes("ABBAB").Select(b => (bool)type.GetMethod("Find").Invoke(finder, new object[] { b }));
        Assert.Equal(new[] { false, true, false, false, true }, hits);
    }
}
