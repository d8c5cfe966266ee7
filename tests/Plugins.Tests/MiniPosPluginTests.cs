using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using ForwardContracts;
using Xunit;

public class MiniPosPluginTests
{
    static string Protocols => Path.Combine(Path.GetDirectoryName(typeof(IPosPlugin).Assembly.Location), "..", "MixForward", "Protocols");

    [Fact]
    public void MiniPosEventBecomesTransactionBlockKeyedByPosId()
    {
        var asm = Assembly.LoadFrom(Path.Combine(Protocols, "MiniPosPlugin.dll"));
        var plugin = (IPosPlugin)Activator.CreateInstance(asm.GetTypes().Single(t => typeof(IPosPlugin).IsAssignableFrom(t)));
        var output = new List<KeyValuePair<string, object>>();

        plugin.Translate(Encoding.ASCII.GetBytes("SVC1;1;20260101120000;POS7;12;Ivan;1;100;55.00;\n"), ref output);

        var record = Assert.Single(output);
        Assert.Equal("POS7", record.Key);
        var xml = Assert.IsType<XmlDocument>(record.Value);
        Assert.Equal("POS7", xml.SelectSingleNode("//PosId").InnerText);
    }
}
