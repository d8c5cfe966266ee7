using System.IO;
using System.Text;

/// <summary>
/// What the input tests give MixForwardRun: the repository's folder and a configuration for one input type.
/// </summary>
static class InputsRun
{
    public static readonly string Repo = Path.GetFullPath(Path.Combine(MixForwardRun.Out, "..", ".."));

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
}
