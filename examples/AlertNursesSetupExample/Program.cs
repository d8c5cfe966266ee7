using System;
using System.Windows.Forms;
using AlertNursesSetup.UI;

namespace AlertNursesSetupExample
{
    /// <summary>
    /// Shows the nurse-call setup control in a form with the Setting given (none: its defaults) and
    /// prints the control's Setting when the form is closed.
    /// Usage: AlertNursesSetupExample.exe [setting]
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            MdlSetupUserCtrl control = new MdlSetupUserCtrl();
            if (args.Length > 0)
                control.Setting = args[0];
            Form form = new Form { Text = "AlertNursesSetup", ClientSize = control.Size };
            form.Controls.Add(control);
            form.FormClosing += (sender, e) => Console.WriteLine(control.Setting);
            Application.Run(form);
        }
    }
}
