using System.IO;

/// <summary>
/// What the input tests give MixForwardRun: the repository's folder (stand-ins, the modem-line shim).
/// </summary>
static class InputsRun
{
    public static readonly string Repo = Path.GetFullPath(Path.Combine(MixForwardRun.Out, "..", ".."));
}
