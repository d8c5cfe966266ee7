/*
 * A WinForms control that edits a module's serial port and timing settings and exchanges them as
 * Base64-encoded XML through the Setting property. Reading Setting copies the controls into
 * moduleSetting and serializes it. Writing it decodes and deserializes, replaces moduleSetting
 * only with a non-null result, then pushes the values back into the controls. Errors are only
 * traced: a read then yields an empty string, and a write keeps the previous settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AlertNursesSetup.Setting;
using DRAREREX.Misc;
using DRAREREX.Serialization;
using DRAREREX.LocalizationForm;

namespace AlertNursesSetup.UI
{
    public partial class MdlSetupUserCtrl : UserControl
    {
        /// <summary>
        /// The port list holds COM1 through COM255, after an empty entry at index 0.
        /// </summary>
        private const int MAX_PORTS = 255;

        /// <summary>
        /// Starts as a default instance so binding works before any Setting is assigned; the setter
        /// replaces it as a whole.
        /// </summary>
        ModuleSetting moduleSetting = new ModuleSetting();

        public string Setting
        {
            get
            {
                try
                {
                    BindData(false);
                    // With no combo selection, unboxing null in BindData(false) throws, so this
                    // getter falls into the catch and returns an empty string.
                    string setting = XmlStringSerializer<ModuleSetting>.ToXML(moduleSetting);
                    return DRAREREX.Misc.StringEncoder.EncodeBase64(setting);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
                // Reached only after an exception, so callers get an empty string rather than a
                // partial setting.
                return string.Empty;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    try 
                    {
                        string decStr = StringEncoder.DecodeBase64(value);
                        XmlStringSerializer<ModuleSetting> xmlSer = new XmlStringSerializer<ModuleSetting>(decStr);
                        ModuleSetting set = xmlSer.Deserialize();
                        // A null result keeps the current moduleSetting.
                        if (set != null)
                        {
                            moduleSetting = set;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }
                }
                // Runs even for null or empty input, so the controls are reset from whatever
                // moduleSetting holds.
                BindData(true);

            }
        }
        public MdlSetupUserCtrl()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the controls it localizes already exist.
            UILocalizer.Get().Localize(this);
        }

        private void MdlSetupUserCtrl_Load(object sender, EventArgs e)
        {
            FillData();
            // The combo boxes were empty until now, so a Setting assigned earlier is shown again.
            BindData(true);
        }
        private void FillData()
        {
            cmbPort.Items.Clear();
            // Lets an empty ComName match a selectable item.
            cmbPort.Items.Add(string.Empty);
            for (int i = 1; i <= MAX_PORTS; i++)
            {
                cmbPort.Items.Add(string.Format("COM{0}", i));
            }

            fillComboBox<System.IO.Ports.Parity>(cmbParity, typeof(System.IO.Ports.Parity));
            fillComboBox<System.IO.Ports.StopBits>(cmbStopBits, typeof(System.IO.Ports.StopBits));
            // With T as int, each boxed enum value is unboxed to its underlying int, so the items
            // match the int BaudRate and the (int) cast in BindData.
            fillComboBox<int>(cmbBaudRate, typeof(ComPortSetting.LineSpeed));
        }
        private void fillComboBox<T>(ComboBox target, Type enumType)
        {
            // A non-enum type leaves the combo box untouched.
            if (enumType.IsEnum)
            {
                target.Items.Clear();

                foreach (T value in Enum.GetValues(enumType))
                {
                    target.Items.Add(value);
                }
            }
        }
        
        private void BindData(bool bUpdateControl)
        {
            if (bUpdateControl)
            {
                //UI Update
                cmbPort.SelectedItem = moduleSetting.Port.ComName;
                cmbBaudRate.SelectedItem = moduleSetting.Port.BaudRate;
                cmbParity.SelectedItem = moduleSetting.Port.Parity;
                cmbStopBits.SelectedItem = moduleSetting.Port.StopBits;
                updownDataBits.Value = moduleSetting.Port.DataBits;
                chkDTR.Checked = moduleSetting.Port.DTR;
                chkRTS.Checked = moduleSetting.Port.RTS;
                // Clamped because NumericUpDown.Value throws outside Minimum..Maximum; a
                // CommandInterval of 0 becomes 1 and 70000 becomes 65535.
                updownTimebetween.Value = Math.Max(updownTimebetween.Minimum, Math.Min(updownTimebetween.Maximum, moduleSetting.Port.CommandInterval));
                updownRefreshTime.Value = Math.Max(updownRefreshTime.Minimum, Math.Min(updownRefreshTime.Maximum, moduleSetting.RefreshTime));
                numPoolDevice.Value = moduleSetting.PoolDevice;
                numControlStation.Value = moduleSetting.ControlStation;
                
            }
            else
            {

                moduleSetting.Port.ComName = (string)cmbPort.SelectedItem;
                moduleSetting.Port.BaudRate = (int)cmbBaudRate.SelectedItem;
                moduleSetting.Port.Parity = (System.IO.Ports.Parity)cmbParity.SelectedItem;
                moduleSetting.Port.StopBits = (System.IO.Ports.StopBits)cmbStopBits.SelectedItem;
                moduleSetting.Port.DataBits = (int)updownDataBits.Value;
                moduleSetting.Port.DTR = chkDTR.Checked;
                moduleSetting.Port.RTS = chkRTS.Checked;
                moduleSetting.Port.CommandInterval = (int)updownTimebetween.Value;
                moduleSetting.RefreshTime = (int)updownRefreshTime.Value;
                moduleSetting.PoolDevice = (int)numPoolDevice.Value;
                moduleSetting.ControlStation = (int)numControlStation.Value;
                
            }
        }
    }
}
