/*
 * Builds a fixed-size dialog in code with one text box and OK and Cancel buttons, shows it modally
 * centred on the owner, and returns the text or null.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.Misc
{
    /// <summary>
    /// Asks for a connection string in a small modal dialog.
    /// </summary>
    public static class DRAREREXPromptConnectionString
    {
        /// <summary>
        /// Returns the edited string, or null when the dialog is cancelled.
        /// </summary>
        public static string Prompt(string connectionString, IWin32Window owner)
        {
            using (Form form = new Form())
            {
                TextBox textBox = new TextBox { Text = connectionString, Location = new Point(8, 8), Width = 484 };
                // Setting DialogResult on the buttons closes the dialog with that result, with no
                // click handler.
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(336, 36) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(417, 36) };
                form.Text = "Connection string";
                form.ClientSize = new Size(500, 68);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // Enter acts as OK and Esc as Cancel.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.AddRange(new Control[] { textBox, ok, cancel });
                // The text is read before the using block disposes the form; an emptied box gives
                // an empty string, so null always means the dialog was cancelled.
                return form.ShowDialog(owner) == DialogResult.OK ? textBox.Text : null;
            }
        }
    }
}
