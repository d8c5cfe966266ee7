/*
 * Calls IntellectRoot.InitRoot before any form exists, sets the usual WinForms rendering defaults
 * and runs the main form until it closes.
 */
using System;
using System.Windows.Forms;
using DRAREREX.AppSetting;

namespace PosAggregator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            IntellectRoot.InitRoot();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new PosAggregatorMainForm());
        }
    }
}
