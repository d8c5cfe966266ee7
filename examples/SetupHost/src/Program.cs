using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAREREX.Misc;
using MdlContracts;

namespace SetupHost
{
    /// <summary>
    /// Plays the host setup program's part: loads a setup plug-in from its DLL, shows its control in
    /// a form, hands it a message and prints what the plug-in saves when the form is closed.
    /// Usage: SetupHost.exe plug-in.dll [message]
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SetupHost.exe plug-in.dll [message]");
                return 2;
            }
            string file = Path.GetFullPath(args[0]);
            PluginLoader loader = new PluginLoader(Path.GetDirectoryName(file), false);
            loader.OnError += (sender, e) => Console.Error.WriteLine(e.Data);
            IMdlPlugin plugin = loader.GetPluginInstances<IMdlPlugin>(Path.GetFileName(file)).FirstOrDefault();
            if (plugin == null)
            {
                Console.Error.WriteLine("no IMdlPlugin in " + file);
                return 1;
            }

            Control control = plugin.GetControl();
            Form form = new Form { Text = Path.GetFileName(file) };
            form.Controls.Add(control);
            form.ClientSize = new Size(control.Right + control.Left, control.Bottom + 8);
            plugin.OnPanelLoad(args.Length > 1 ? args[1] : string.Empty);
            form.FormClosing += (sender, e) => Console.WriteLine(plugin.OnPanelSave());
            Application.Run(form);
            return 0;
        }
    }
}
