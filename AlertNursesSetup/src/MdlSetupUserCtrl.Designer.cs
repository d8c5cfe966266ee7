namespace AlertNursesSetup.UI
{
    partial class MdlSetupUserCtrl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MdlSetupUserCtrl));
            this.gbPortSetting = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cmbStopBits = new System.Windows.Forms.ComboBox();
            this.updownDataBits = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.chkRTS = new System.Windows.Forms.CheckBox();
            this.chkDTR = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbParity = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbBaudRate = new System.Windows.Forms.ComboBox();
            this.cmbPort = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.updownTimebetween = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.updownRefreshTime = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.numControlStation = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.numPoolDevice = new System.Windows.Forms.NumericUpDown();
            this.gbPortSetting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updownDataBits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.updownTimebetween)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.updownRefreshTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numControlStation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPoolDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // gbPortSetting
            // 
            this.gbPortSetting.Controls.Add(this.label5);
            this.gbPortSetting.Controls.Add(this.cmbStopBits);
            this.gbPortSetting.Controls.Add(this.updownDataBits);
            this.gbPortSetting.Controls.Add(this.label4);
            this.gbPortSetting.Controls.Add(this.chkRTS);
            this.gbPortSetting.Controls.Add(this.chkDTR);
            this.gbPortSetting.Controls.Add(this.label3);
            this.gbPortSetting.Controls.Add(this.cmbParity);
            this.gbPortSetting.Controls.Add(this.label2);
            this.gbPortSetting.Controls.Add(this.cmbBaudRate);
            this.gbPortSetting.Controls.Add(this.cmbPort);
            this.gbPortSetting.Controls.Add(this.label1);
            resources.ApplyResources(this.gbPortSetting, "gbPortSetting");
            this.gbPortSetting.Name = "gbPortSetting";
            this.gbPortSetting.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cmbStopBits
            // 
            this.cmbStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStopBits.FormattingEnabled = true;
            resources.ApplyResources(this.cmbStopBits, "cmbStopBits");
            this.cmbStopBits.Name = "cmbStopBits";
            // 
            // updownDataBits
            // 
            resources.ApplyResources(this.updownDataBits, "updownDataBits");
            this.updownDataBits.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
            this.updownDataBits.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this.updownDataBits.Name = "updownDataBits";
            this.updownDataBits.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // chkRTS
            // 
            resources.ApplyResources(this.chkRTS, "chkRTS");
            this.chkRTS.Name = "chkRTS";
            this.chkRTS.UseVisualStyleBackColor = true;
            // 
            // chkDTR
            // 
            resources.ApplyResources(this.chkDTR, "chkDTR");
            this.chkDTR.Name = "chkDTR";
            this.chkDTR.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cmbParity
            // 
            this.cmbParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParity.FormattingEnabled = true;
            resources.ApplyResources(this.cmbParity, "cmbParity");
            this.cmbParity.Name = "cmbParity";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cmbBaudRate
            // 
            this.cmbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaudRate.FormattingEnabled = true;
            resources.ApplyResources(this.cmbBaudRate, "cmbBaudRate");
            this.cmbBaudRate.Name = "cmbBaudRate";
            // 
            // cmbPort
            // 
            this.cmbPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPort.FormattingEnabled = true;
            resources.ApplyResources(this.cmbPort, "cmbPort");
            this.cmbPort.Name = "cmbPort";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // updownTimebetween
            // 
            resources.ApplyResources(this.updownTimebetween, "updownTimebetween");
            this.updownTimebetween.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.updownTimebetween.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.updownTimebetween.Name = "updownTimebetween";
            this.updownTimebetween.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // updownRefreshTime
            // 
            resources.ApplyResources(this.updownRefreshTime, "updownRefreshTime");
            this.updownRefreshTime.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.updownRefreshTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.updownRefreshTime.Name = "updownRefreshTime";
            this.updownRefreshTime.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // numControlStation
            // 
            resources.ApplyResources(this.numControlStation, "numControlStation");
            this.numControlStation.Maximum = new decimal(new int[] { 9, 0, 0, 0 });
            this.numControlStation.Name = "numControlStation";
            this.numControlStation.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // numPoolDevice
            // 
            resources.ApplyResources(this.numPoolDevice, "numPoolDevice");
            this.numPoolDevice.Name = "numPoolDevice";
            this.numPoolDevice.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // MdlSetupUserCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(175)))), ((int)(((byte)(210)))));
            this.Controls.Add(this.numPoolDevice);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.numControlStation);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.updownTimebetween);
            this.Controls.Add(this.updownRefreshTime);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.gbPortSetting);
            this.Name = "MdlSetupUserCtrl";
            this.Load += new System.EventHandler(this.MdlSetupUserCtrl_Load);
            this.gbPortSetting.ResumeLayout(false);
            this.gbPortSetting.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updownDataBits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.updownTimebetween)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.updownRefreshTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numControlStation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPoolDevice)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gbPortSetting;
        private System.Windows.Forms.ComboBox cmbPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbBaudRate;
        private System.Windows.Forms.CheckBox chkRTS;
        private System.Windows.Forms.CheckBox chkDTR;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbParity;
        private System.Windows.Forms.NumericUpDown updownDataBits;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cmbStopBits;
        private System.Windows.Forms.NumericUpDown updownTimebetween;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown updownRefreshTime;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown numControlStation;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown numPoolDevice;
    }
}
