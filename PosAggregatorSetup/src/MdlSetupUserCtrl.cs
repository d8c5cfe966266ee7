/*
 * A settings panel for editing database connections, one per slave. Initialize pairs each slave id
 * with its saved server message, or fills in defaults, and binds the sorted list to the grid.
 * Edits reach the bound DBConnection objects either through grid cells or through the shared
 * editor below the grid, which applies to every selected row. Handlers keep each row's User and
 * Password in step with the same values inside its OLE DB connection string. GetServers turns the
 * rows back into messages, and Days exposes the deep storage spinner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using DRAREREX.Misc;
using PosAggregatorSetup.Properties;
using System.Collections;

namespace PosAggregatorSetup
{
    public class MdlSetupUserCtrl : UserControl
    {
		/// <summary>
		/// These defaults fill in rows for slaves that have no saved server message.
		/// </summary>
		static readonly string DEFAULT_SQL_INSTANCE = "SQLEXPRESS";
		static readonly string DEFAULT_DATABASE = "pos";
		static readonly string DEFAULT_CONNECTION_STRING = "{0}\\{1}";
        static readonly string DEFAULT_USER = string.Empty;
        static readonly string DEFAULT_PASSWORD = string.Empty;

		private const int MAX_PORTS = 255;
        /// <summary>
        /// Used for new rows, and whenever Apply receives a timeout that is unparsable or zero.
        /// </summary>
        private const uint DEFAULT_TIMEOUT_MILLISECONDS = 300;
        private const char PASSWORD_CHAR = '*';

        private IContainer components = null;

        /// <summary>
        /// Localization runs after InitializeComponent because the controls it translates must
        /// already exist.
        /// </summary>
        public MdlSetupUserCtrl()
        {
            InitializeComponent();
            DRAREREX.LocalizationForm.UILocalizer.Get().Localize(this);
        }

        /// <summary>
        /// The designer limits the spinner to 1..36500, so a setter value outside that range makes
        /// NumericUpDown throw ArgumentOutOfRangeException.
        /// </summary>
        public int Days
        {
            get 
            {
                return (int)this.numericUpDownDeepStorage.Value;
            }
            set 
            {
                this.numericUpDownDeepStorage.Value = value;
            }
        }

        private string MakeDefaultConnectionString(string server)
        {
            return string.Format(DEFAULT_CONNECTION_STRING, server, DEFAULT_SQL_INSTANCE);
        }

        /// <summary>
        /// Points at the SQLEXPRESS instance on the slave's host with the pos catalog and empty
        /// credentials; for example, server "host1" gives Data Source=host1\sqlexpress.
        /// </summary>
        private string MakeConnectionString(string server)
        {
            return string.Format("Provider=SQLOLEDB.1;Password={4};Persist Security Info=True;User ID={3};Initial Catalog={2};Data Source={0}\\sqlexpress;Extended Properties='Server={0}\\SQLEXPRESS;Database={2}\\'",
                server, DEFAULT_SQL_INSTANCE, DEFAULT_DATABASE, DEFAULT_USER, DEFAULT_PASSWORD);
        }

        /// <summary>
        /// Builds one row per slave id. SingleOrDefault throws if two server messages name the same
        /// slave. A slave with no match gets a fresh Guid, flags 0, a generated connection string,
        /// empty credentials, a 300 ms timeout and Active false.
        /// </summary>
        public void Initialize(IEnumerable<Msg> servers, IEnumerable<Msg> slaves)
        {
            var names = slaves.Select(s => s.GetParam("id")).ToList();
            var connections = names.Select(name => new { name = name, s = servers.Where(s => name == s.GetParam("slave")).SingleOrDefault() })
                .Select(e => new DBConnection(e.s != null ? e.s.GetParamAsGuid("guid") : Guid.NewGuid(), e.s != null ? e.s.GetParamAsInt32("flags") : 0)
                {
                    Slave = e.name,
                    ConnectionString = e.s != null ? e.s.GetParam("connectionstring") : MakeConnectionString(e.name),
                    User = e.s != null ? e.s.GetParam("user") : DEFAULT_USER,
                    Password = e.s != null ? e.s.GetParam("password") : DEFAULT_PASSWORD,
                    Timeout = e.s != null ? (uint)e.s.GetParamAsInt32("timeout") : MdlSetupUserCtrl.DEFAULT_TIMEOUT_MILLISECONDS,
					Active = e.s != null ? e.s.GetParamAsInt32("active") != 0 : false,
                })
                .ToList();
            // Sorting by slave name fixes the row order, and GetServers later uses that order for
            // its indices.
            this.slavesGridView.DataSource = connections.OrderBy(o => o.Slave).ToList();
            invalidateControlsState();
        }

        /// <summary>
        /// The row index becomes the message's second constructor argument, so messages are
        /// numbered 0, 1, 2… in displayed grid order.
        /// </summary>
        private Msg createMsg(int index, DBConnection connection)
        {
            Msg msg = new Msg("SERVER", index.ToString(), "SETUP");
            msg.SetParam("slave", connection.Slave);
            msg.SetParam("connectionstring", connection.ConnectionString);
            msg.SetParam("user", connection.User);
            msg.SetParam("password", connection.Password);
            msg.SetParam<uint>("timeout", connection.Timeout);
			msg.SetParam("active", connection.Active);
            msg.SetParam<Guid>("guid", connection.GetGuid());
            msg.SetParam<int>("flags", connection.GetFlags());
            return msg;
        }

        /// <summary>
        /// Produces one message per grid row in row order. Each DataBoundItem is the DBConnection
        /// object that edits changed in place.
        /// </summary>
        public IEnumerable<Msg> GetServers()
        {
            return this.slavesGridView.Rows.Cast<DataGridViewRow>().Select(r => createMsg(r.Index, r.DataBoundItem as DBConnection)).ToList();
        }


        /// <summary>
        /// Only clicks on the browse button column of a data row are handled. A non-empty result
        /// from the prompt replaces the connection string, and User and Password are then read back
        /// from it so the separate columns match.
        /// </summary>
        private void slavesGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if(e.RowIndex < 0 || e.ColumnIndex != this.slavesGridView.Columns["_browse"].Index)
            {
                return;
            }
            DBConnection o = this.slavesGridView.Rows[e.RowIndex].DataBoundItem as DBConnection;
            string newConnectionString = DRAREREXPromptConnectionString.Prompt(o.ConnectionString, this);
            if(!string.IsNullOrEmpty(newConnectionString))
            {
                o.ConnectionString = newConnectionString;

                OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(o.ConnectionString);
                // The `as string` cast leaves User or Password null when the builder returns no
                // string for that key.
                o.Password = connectionStringBuilder["Password"] as string;
                o.User = connectionStringBuilder["User ID"] as string;
            }
            this.slavesGridView.Refresh();
        }

        /// <summary>
        /// Writes the shared editor values into every selected row. An empty box or an
        /// indeterminate checkbox leaves that field as it was, which matches how SelectionChanged
        /// blanks fields whose values differ. User and password also go into the connection string;
        /// the timeout does not.
        /// </summary>
        private void ApplySettingsButton_Click(object sender, EventArgs e)
        {
            foreach(DataGridViewRow row in this.slavesGridView.SelectedRows.Cast<DataGridViewRow>())
            {
                DBConnection connection = row.DataBoundItem as DBConnection;
                OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(connection.ConnectionString);
                if(!string.IsNullOrEmpty(this.userTextBox.Text))
                {
                    connection.User = this.userTextBox.Text;
                    connectionStringBuilder["User ID"] = this.userTextBox.Text;
                }
                if(!string.IsNullOrEmpty(this.passwordTextBox.Text))
                {
                    connection.Password = this.passwordTextBox.Text;
                    connectionStringBuilder["Password"] = this.passwordTextBox.Text;
                }
                if(!string.IsNullOrEmpty(this.timeoutTextBox.Text))
                {
                    uint timeout;
                    if(uint.TryParse(this.timeoutTextBox.Text, out timeout))
                    {
                        // A timeout of "0" or text such as "abc" both give 300; "500" gives 500.
                        connection.Timeout = timeout > 0 ? timeout : MdlSetupUserCtrl.DEFAULT_TIMEOUT_MILLISECONDS;
                    }
                    else
                    {
                        connection.Timeout = MdlSetupUserCtrl.DEFAULT_TIMEOUT_MILLISECONDS;
                    }
                }
                if(this.activeCheckBox.CheckState != CheckState.Indeterminate)
                {
                    connection.Active = this.activeCheckBox.CheckState == CheckState.Checked;
                }
                connection.ConnectionString = connectionStringBuilder.ConnectionString;
            }
            this.slavesGridView.Refresh();
        }

        private void slavesGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            Trace.WriteLine("slavesGridView_CellBeginEdit");
        }

        /// <summary>
        /// Fills the shared editor from the selection. A field shows a value only when all selected
        /// rows agree on it: if the users are "a" and "b", the user box is cleared and the checkbox
        /// may become Indeterminate.
        /// </summary>
        private void slavesGridView_SelectionChanged(object sender, EventArgs e)
        {
            List<DBConnection> selectedConnections = this.slavesGridView.SelectedRows.Cast<DataGridViewRow>().Select(row => row.DataBoundItem as DBConnection).ToList();
            DBConnection firstConnection = selectedConnections.FirstOrDefault();
            this.userTextBox.Text = firstConnection == null || selectedConnections.Any(v => v.User != firstConnection.User) ? string.Empty : firstConnection.User;
            this.passwordTextBox.Text = firstConnection == null || selectedConnections.Any(v => v.Password != firstConnection.Password) ? string.Empty : firstConnection.Password;
            this.timeoutTextBox.Text = firstConnection == null || selectedConnections.Any(v => v.Timeout != firstConnection.Timeout) ? string.Empty : firstConnection.Timeout.ToString();
            this.activeCheckBox.CheckState = firstConnection == null || selectedConnections.Any(v => v.Active != firstConnection.Active) ? CheckState.Indeterminate : firstConnection.Active ? CheckState.Checked : CheckState.Unchecked;
            invalidateControlsState();
        }

        /// <summary>
        /// The shared editor and Apply button are enabled only while at least one row is selected.
        /// </summary>
        private void invalidateControlsState()
        {
            bool enabled = this.slavesGridView.SelectedRows.Count > 0;
            this.userLabel.Enabled = enabled;
            this.passwordLabel.Enabled = enabled;
            this.timeoutLabel.Enabled = enabled;
            this.activeLabel.Enabled = enabled;
            this.userTextBox.Enabled = enabled;
            this.passwordTextBox.Enabled = enabled;
            this.timeoutTextBox.Enabled = enabled;
            this.activeCheckBox.Enabled = enabled;
            this.applySettingsButton.Enabled = enabled;
        }

        /// <summary>
        /// After the user or password cell is edited, both values are written back into the
        /// connection string so the row stays consistent.
        /// </summary>
        private void slavesGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.slavesGridView.Rows[e.RowIndex].ErrorText = "";
            if(e.RowIndex < 0 || (e.ColumnIndex != this.slavesGridView.Columns["_user"].Index && e.ColumnIndex != this.slavesGridView.Columns["_password"].Index))
            {
                return;
            }
            DBConnection o = this.slavesGridView.Rows[e.RowIndex].DataBoundItem as DBConnection;
            OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(o.ConnectionString);
            connectionStringBuilder["User ID"] = o.User;
            connectionStringBuilder["Password"] = o.Password;
            o.ConnectionString = connectionStringBuilder.ConnectionString;
            this.slavesGridView.Refresh();
        }

        /// <summary>
        /// EditedFormattedValue holds the clicked checkbox state before the grid commits the edit,
        /// so Active updates at once. A null or non-bool value counts as false.
        /// </summary>
        private void slavesGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if(e.RowIndex < 0 || e.ColumnIndex != this.slavesGridView.Columns["_active"].Index)
            {
                return;
            }
            (this.slavesGridView.Rows[e.RowIndex].DataBoundItem as DBConnection).Active = this.slavesGridView[e.ColumnIndex, e.RowIndex].EditedFormattedValue as bool? ?? false;
        }

		/// <summary>
		/// Rejects an empty, non-numeric or zero timeout. Setting Cancel keeps the user in the
		/// cell, and the row shows the error text until CellEndEdit clears it.
		/// </summary>
		private void slavesGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
		    if(e.ColumnIndex != this.slavesGridView.Columns["_timeout"].Index)
                return;

		    uint timeout;
		    if(!uint.TryParse(e.FormattedValue.ToString(), out timeout) || timeout == 0)
		    {
		        this.slavesGridView.Rows[e.RowIndex].ErrorText = Properties.Resources.TimeoutMustBeGreaterThan0;
		        e.Cancel = true;
		    }
		}

        /// <summary>
        /// Changes only what is displayed: passwords show as asterisks of the same length,
        /// including the Password inside the connection string column. The bound values are left
        /// untouched. Non-string values such as the uint timeout pass through unchanged.
        /// </summary>
        private void slavesGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if(e.RowIndex >= 0 && e.Value != null && e.Value is string)
            {
                if(e.ColumnIndex == this.slavesGridView.Columns["_password"].Index)
                {
                    e.Value = new string(PASSWORD_CHAR, e.Value.ToString().Length);
                }
                if(e.ColumnIndex == this.slavesGridView.Columns["_connectionString"].Index)
                {
                    DBConnection o = this.slavesGridView.Rows[e.RowIndex].DataBoundItem as DBConnection;
                    OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(o.ConnectionString);
                    connectionStringBuilder["Password"] = new string(PASSWORD_CHAR, o.Password.Length);
                    e.Value = connectionStringBuilder.ConnectionString;
                }
            }
        }

        /// <summary>
        /// The grid can reuse one TextBox editing control across cells, so the mask character is
        /// set each time the control is shown: masked in the password column and cleared everywhere
        /// else.
        /// </summary>
        private void slavesGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox textBox = e.Control as TextBox;
            if(textBox != null)
            {
                if((sender as DataGridView).CurrentCell.ColumnIndex != this.slavesGridView.Columns["_password"].Index)
                {
                    textBox.PasswordChar = '\0';
                }
                else
                {
                    textBox.PasswordChar = PASSWORD_CHAR;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(MdlSetupUserCtrl));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.slavesGridView = new System.Windows.Forms.DataGridView();
            this._slave = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._connectionString = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._user = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._password = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._timeout = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._active = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._browse = new System.Windows.Forms.DataGridViewButtonColumn();
            this.userLabel = new System.Windows.Forms.Label();
            this.userTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.applySettingsButton = new System.Windows.Forms.Button();
            this.timeoutTextBox = new System.Windows.Forms.TextBox();
            this.timeoutLabel = new System.Windows.Forms.Label();
            this.activeLabel = new System.Windows.Forms.Label();
            this.activeCheckBox = new System.Windows.Forms.CheckBox();
            this.labelDeepStorage = new System.Windows.Forms.Label();
            this.numericUpDownDeepStorage = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.slavesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeepStorage)).BeginInit();
            this.SuspendLayout();
            // 
            // slavesGridView
            // 
            this.slavesGridView.AllowUserToAddRows = false;
            this.slavesGridView.AllowUserToDeleteRows = false;
            this.slavesGridView.AllowUserToResizeRows = false;
            this.slavesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.slavesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._slave,
            this._connectionString,
            this._user,
            this._password,
            this._timeout,
            this._active,
            this._browse});
            resources.ApplyResources(this.slavesGridView, "slavesGridView");
            this.slavesGridView.Name = "slavesGridView";
            this.slavesGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.slavesGridView_CellClick);
            this.slavesGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.slavesGridView_CellContentClick);
            this.slavesGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.slavesGridView_CellEndEdit);
            this.slavesGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.slavesGridView_CellFormatting);
			this.slavesGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.slavesGridView_CellValidating);
			this.slavesGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.slavesGridView_EditingControlShowing);
            this.slavesGridView.SelectionChanged += new System.EventHandler(this.slavesGridView_SelectionChanged);
            // 
            // _slave
            // 
            this._slave.DataPropertyName = "Slave";
            resources.ApplyResources(this._slave, "_slave");
            this._slave.Name = "_slave";
            this._slave.ReadOnly = true;
            this._slave.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // _connectionString
            // 
            this._connectionString.DataPropertyName = "ConnectionString";
            this._connectionString.FillWeight = 120F;
            resources.ApplyResources(this._connectionString, "_connectionString");
            this._connectionString.Name = "_connectionString";
            // 
            // _user
            // 
            this._user.DataPropertyName = "User";
            this._user.FillWeight = 70F;
            resources.ApplyResources(this._user, "_user");
            this._user.Name = "_user";
            // 
            // _password
            // 
            this._password.DataPropertyName = "Password";
            this._password.FillWeight = 70F;
            resources.ApplyResources(this._password, "_password");
            this._password.Name = "_password";
            // 
            // _timeout
            // 
            this._timeout.DataPropertyName = "Timeout";
            dataGridViewCellStyle1.Format = "######";
            dataGridViewCellStyle1.NullValue = "0";
            this._timeout.DefaultCellStyle = dataGridViewCellStyle1;
            this._timeout.FillWeight = 50F;
            resources.ApplyResources(this._timeout, "_timeout");
            this._timeout.Name = "_timeout";
            // 
            // _active
            // 
            this._active.DataPropertyName = "Active";
            this._active.FillWeight = 50F;
            resources.ApplyResources(this._active, "_active");
            this._active.Name = "_active";
            // 
            // _browse
            // 
            this._browse.FillWeight = 50F;
            resources.ApplyResources(this._browse, "_browse");
            this._browse.Name = "_browse";
            // 
            // userLabel
            // 
            resources.ApplyResources(this.userLabel, "userLabel");
            this.userLabel.Name = "userLabel";
            // 
            // userTextBox
            // 
            resources.ApplyResources(this.userTextBox, "userTextBox");
            this.userTextBox.Name = "userTextBox";
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Name = "passwordTextBox";
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // applySettingsButton
            // 
            resources.ApplyResources(this.applySettingsButton, "applySettingsButton");
            this.applySettingsButton.Name = "applySettingsButton";
            this.applySettingsButton.UseVisualStyleBackColor = true;
            this.applySettingsButton.Click += new System.EventHandler(this.ApplySettingsButton_Click);
            // 
            // timeoutTextBox
            // 
            resources.ApplyResources(this.timeoutTextBox, "timeoutTextBox");
            this.timeoutTextBox.Name = "timeoutTextBox";
            // 
            // timeoutLabel
            // 
            resources.ApplyResources(this.timeoutLabel, "timeoutLabel");
            this.timeoutLabel.Name = "timeoutLabel";
            // 
            // activeLabel
            // 
            resources.ApplyResources(this.activeLabel, "activeLabel");
            this.activeLabel.Name = "activeLabel";
            // 
            // activeCheckBox
            // 
            resources.ApplyResources(this.activeCheckBox, "activeCheckBox");
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.UseVisualStyleBackColor = true;
            // 
            // labelDeepStorage
            // 
            resources.ApplyResources(this.labelDeepStorage, "labelDeepStorage");
            this.labelDeepStorage.Name = "labelDeepStorage";
            // 
            // numericUpDownDeepStorage
            // 
            resources.ApplyResources(this.numericUpDownDeepStorage, "numericUpDownDeepStorage");
            this.numericUpDownDeepStorage.Maximum = new decimal(new int[] {
            36500,
            0,
            0,
            0});
            this.numericUpDownDeepStorage.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownDeepStorage.Name = "numericUpDownDeepStorage";
            this.numericUpDownDeepStorage.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(206, 206, 255);
            this.Controls.Add(this.numericUpDownDeepStorage);
            this.Controls.Add(this.labelDeepStorage);
            this.Controls.Add(this.activeCheckBox);
            this.Controls.Add(this.activeLabel);
            this.Controls.Add(this.timeoutTextBox);
            this.Controls.Add(this.timeoutLabel);
            this.Controls.Add(this.applySettingsButton);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.userTextBox);
            this.Controls.Add(this.userLabel);
            this.Controls.Add(this.slavesGridView);
            this.Name = "MdlSetupUserCtrl";
            ((System.ComponentModel.ISupportInitialize)(this.slavesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeepStorage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

		/// <summary>
		/// Rows are bound to a List of DBConnection, and cell edits write straight into those
		/// objects.
		/// </summary>
		private DataGridView slavesGridView;
		private Label userLabel;
		private TextBox userTextBox;
		private TextBox passwordTextBox;
		private Label passwordLabel;
		private Button applySettingsButton;
        private TextBox timeoutTextBox;
        private Label timeoutLabel;
        private Label activeLabel;
        private CheckBox activeCheckBox;
		/// <summary>
		/// Handlers locate these columns by their Name strings, such as "_browse" and "_timeout",
		/// so a renamed column must be renamed in those lookups too.
		/// </summary>
		private DataGridViewTextBoxColumn _slave;
		private DataGridViewTextBoxColumn _connectionString;
		private DataGridViewTextBoxColumn _user;
		private DataGridViewTextBoxColumn _password;
		private DataGridViewTextBoxColumn _timeout;
		private DataGridViewCheckBoxColumn _active;
		private DataGridViewButtonColumn _browse;
        private Label labelDeepStorage;
        private NumericUpDown numericUpDownDeepStorage;

    }
}
