using System;
using DRAREREX.Misc;
using ForwardContracts;

/// <summary>
/// Lists the POS plug-in types (IBasePosPlugin) that the generic PluginLoader finds in the DLLs of
/// the folder named on the command line, and the errors it reports.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        var loader = new PluginLoader(args[0], false);
        loader.OnError += (sender, e) => Console.WriteLine("Error: " + e.Data.Message);
        foreach (Type type in loader.GetPluginTypes<IBasePosPlugin>(null))
        {
            Console.WriteLine(type.Assembly.GetName().Name + ": " + type.FullName);
        }
    }
}
