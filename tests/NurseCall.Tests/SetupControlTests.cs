/*
 * Checks that MdlSetupUserCtrl's Setting string carries its edited values over to another control.
 * One control is shown in a form, its baud rate, control station and DTR editors are set, and its
 * Setting is read. That string is then given to a fresh control, either after or before that
 * control is shown. The editors, and Setting itself, must come back unchanged.
 */
extern alias setup;
using System;
using System.Windows.Forms;
using setup::AlertNursesSetup.UI;
using Xunit;

namespace NurseCall.Tests
{
    public class SetupControlTests
    {
        static T Find<T>(Control control, string name) where T : Control
        {
            // With searchAllChildren true, Find searches nested containers as well; [0] throws if
            // no control has the name and takes the first if several do.
            return (T)control.Controls.Find(name, true)[0];
        }

        /// <summary>Shows the control in a form, as the host's setup screen does.</summary>
        static Form Show(MdlSetupUserCtrl control)
        {
            var form = new Form();
            form.Controls.Add(control);
            form.Show();
            // DoEvents runs the queued creation and layout messages, so the control is fully set
            // up before the test touches its editors.
            Application.DoEvents();
            return form;
        }

        static string EditedSetting()
        {
            var control = new MdlSetupUserCtrl();
            using (Show(control))
            {
                Find<ComboBox>(control, "cmbBaudRate").SelectedItem = 19200;
                Find<NumericUpDown>(control, "numControlStation").Value = 3;
                Find<CheckBox>(control, "chkDTR").Checked = true;
                // Setting is read while the form is still open; leaving the using block then
                // disposes the form together with the control it holds.
                return control.Setting;
            }
        }

        [Fact]
        public void Setting_BringsEditedValuesToAnotherControl()
        {
            string setting = EditedSetting();
            Assert.False(string.IsNullOrEmpty(setting));

            var control = new MdlSetupUserCtrl();
            using (Show(control))
            {
                control.Setting = setting;
                Assert.Equal(19200, Find<ComboBox>(control, "cmbBaudRate").SelectedItem);
                Assert.Equal(3, Find<NumericUpDown>(control, "numControlStation").Value);
                Assert.True(Find<CheckBox>(control, "chkDTR").Checked);
                // Reading Setting again must give the identical string, so loading and saving are
                // stable for these values.
                Assert.Equal(setting, control.Setting);
            }
        }

        [Fact]
        public void Setting_AssignedBeforeTheControlIsShown_IsKept()
        {
            string setting = EditedSetting();
            var control = new MdlSetupUserCtrl();
            // Setting is assigned here before the control has a form or a handle; the checks below
            // show the values survive Show.
            control.Setting = setting;
            using (Show(control))
            {
                Assert.Equal(19200, Find<ComboBox>(control, "cmbBaudRate").SelectedItem);
                Assert.Equal(setting, control.Setting);
            }
        }
    }
}
