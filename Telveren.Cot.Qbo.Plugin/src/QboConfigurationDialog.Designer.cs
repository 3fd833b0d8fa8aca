namespace Telveren.Cot.Qbo.Plugin
{
    partial class QboConfigurationDialog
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.flpnlButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonHelp = new System.Windows.Forms.Button();
            this.flpnlServerAuthGroup = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flpnlServerAuthSettings = new System.Windows.Forms.FlowLayoutPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.clearSessionCheckbox = new System.Windows.Forms.CheckBox();
            this.clearSessionLabel = new System.Windows.Forms.Label();
            this.zoomLevelLabel = new System.Windows.Forms.Label();
            this.zoomLevelUpDown = new System.Windows.Forms.NumericUpDown();
            this.logLevelComboBox = new System.Windows.Forms.ComboBox();
            this.logLevelLabel = new System.Windows.Forms.Label();
            this.flpnlMainWindow = new System.Windows.Forms.FlowLayoutPanel();
            this.flpnlButtons.SuspendLayout();
            this.flpnlServerAuthGroup.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.flpnlServerAuthSettings.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomLevelUpDown)).BeginInit();
            this.flpnlMainWindow.SuspendLayout();
            this.SuspendLayout();
            // 
            // flpnlButtons
            // 
            this.flpnlButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpnlButtons.Controls.Add(this.ButtonOk);
            this.flpnlButtons.Controls.Add(this.ButtonCancel);
            this.flpnlButtons.Controls.Add(this.ButtonHelp);
            this.flpnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flpnlButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpnlButtons.Location = new System.Drawing.Point(0, 158);
            this.flpnlButtons.Margin = new System.Windows.Forms.Padding(0);
            this.flpnlButtons.Name = "flpnlButtons";
            this.flpnlButtons.Size = new System.Drawing.Size(325, 36);
            this.flpnlButtons.TabIndex = 19;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(235, 3);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(87, 29);
            this.ButtonOk.TabIndex = 4;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(142, 3);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(87, 29);
            this.ButtonCancel.TabIndex = 5;
            this.ButtonCancel.Text = "Cancel";
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.Location = new System.Drawing.Point(61, 3);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(75, 29);
            this.ButtonHelp.TabIndex = 6;
            this.ButtonHelp.Text = "Help";
            this.ButtonHelp.UseVisualStyleBackColor = true;
            this.ButtonHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // flpnlServerAuthGroup
            // 
            this.flpnlServerAuthGroup.AutoSize = true;
            this.flpnlServerAuthGroup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpnlServerAuthGroup.Controls.Add(this.groupBox1);
            this.flpnlServerAuthGroup.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpnlServerAuthGroup.Location = new System.Drawing.Point(0, 0);
            this.flpnlServerAuthGroup.Margin = new System.Windows.Forms.Padding(0);
            this.flpnlServerAuthGroup.Name = "flpnlServerAuthGroup";
            this.flpnlServerAuthGroup.Size = new System.Drawing.Size(325, 158);
            this.flpnlServerAuthGroup.TabIndex = 20;
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox1.Controls.Add(this.flpnlServerAuthSettings);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(319, 152);
            this.groupBox1.TabIndex = 50;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Plug-in Settings";
            // 
            // flpnlServerAuthSettings
            // 
            this.flpnlServerAuthSettings.AutoSize = true;
            this.flpnlServerAuthSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpnlServerAuthSettings.Controls.Add(this.panel3);
            this.flpnlServerAuthSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpnlServerAuthSettings.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpnlServerAuthSettings.Location = new System.Drawing.Point(3, 23);
            this.flpnlServerAuthSettings.Name = "flpnlServerAuthSettings";
            this.flpnlServerAuthSettings.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
            this.flpnlServerAuthSettings.Size = new System.Drawing.Size(313, 126);
            this.flpnlServerAuthSettings.TabIndex = 23;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.clearSessionCheckbox);
            this.panel3.Controls.Add(this.clearSessionLabel);
            this.panel3.Controls.Add(this.zoomLevelLabel);
            this.panel3.Controls.Add(this.zoomLevelUpDown);
            this.panel3.Controls.Add(this.logLevelComboBox);
            this.panel3.Controls.Add(this.logLevelLabel);
            this.panel3.Location = new System.Drawing.Point(0, 6);
            this.panel3.Margin = new System.Windows.Forms.Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(313, 114);
            this.panel3.TabIndex = 2;
            // 
            // clearSessionCheckbox
            // 
            this.clearSessionCheckbox.AutoSize = true;
            this.clearSessionCheckbox.Location = new System.Drawing.Point(144, 81);
            this.clearSessionCheckbox.Name = "clearSessionCheckbox";
            this.clearSessionCheckbox.Size = new System.Drawing.Size(18, 17);
            this.clearSessionCheckbox.TabIndex = 3;
            this.clearSessionCheckbox.UseVisualStyleBackColor = true;
            // 
            // clearSessionLabel
            // 
            this.clearSessionLabel.AutoSize = true;
            this.clearSessionLabel.Location = new System.Drawing.Point(7, 81);
            this.clearSessionLabel.Name = "clearSessionLabel";
            this.clearSessionLabel.Size = new System.Drawing.Size(109, 19);
            this.clearSessionLabel.TabIndex = 0;
            this.clearSessionLabel.Text = "Clear Session:";
            // 
            // zoomLevelLabel
            // 
            this.zoomLevelLabel.AutoSize = true;
            this.zoomLevelLabel.Location = new System.Drawing.Point(7, 45);
            this.zoomLevelLabel.Name = "zoomLevelLabel";
            this.zoomLevelLabel.Size = new System.Drawing.Size(97, 19);
            this.zoomLevelLabel.TabIndex = 0;
            this.zoomLevelLabel.Text = "Zoom Level:";
            // 
            // zoomLevelUpDown
            // 
            this.zoomLevelUpDown.Location = new System.Drawing.Point(144, 43);
            this.zoomLevelUpDown.Minimum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.zoomLevelUpDown.Name = "zoomLevelUpDown";
            this.zoomLevelUpDown.Size = new System.Drawing.Size(120, 27);
            this.zoomLevelUpDown.TabIndex = 2;
            this.zoomLevelUpDown.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            // 
            // logLevelComboBox
            // 
            this.logLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.logLevelComboBox.FormattingEnabled = true;
            this.logLevelComboBox.Location = new System.Drawing.Point(144, 5);
            this.logLevelComboBox.MaxDropDownItems = 4;
            this.logLevelComboBox.Name = "logLevelComboBox";
            this.logLevelComboBox.Size = new System.Drawing.Size(120, 27);
            this.logLevelComboBox.TabIndex = 1;
            // 
            // logLevelLabel
            // 
            this.logLevelLabel.AutoSize = true;
            this.logLevelLabel.Location = new System.Drawing.Point(7, 8);
            this.logLevelLabel.Name = "logLevelLabel";
            this.logLevelLabel.Size = new System.Drawing.Size(82, 19);
            this.logLevelLabel.TabIndex = 0;
            this.logLevelLabel.Text = "Log Level:";
            this.logLevelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flpnlMainWindow
            // 
            this.flpnlMainWindow.AutoSize = true;
            this.flpnlMainWindow.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpnlMainWindow.Controls.Add(this.flpnlServerAuthGroup);
            this.flpnlMainWindow.Controls.Add(this.flpnlButtons);
            this.flpnlMainWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpnlMainWindow.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpnlMainWindow.Location = new System.Drawing.Point(5, 5);
            this.flpnlMainWindow.Margin = new System.Windows.Forms.Padding(6, 6, 0, 0);
            this.flpnlMainWindow.Name = "flpnlMainWindow";
            this.flpnlMainWindow.Size = new System.Drawing.Size(325, 195);
            this.flpnlMainWindow.TabIndex = 21;
            // 
            // QboConfigurationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(335, 205);
            this.Controls.Add(this.flpnlMainWindow);
            this.Font = new System.Drawing.Font("Tahoma", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QboConfigurationDialog";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Detail Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QboConfigurationDialog_FormClosing);
            this.Load += new System.EventHandler(this.QboConfigurationDialog_Load);
            this.flpnlButtons.ResumeLayout(false);
            this.flpnlServerAuthGroup.ResumeLayout(false);
            this.flpnlServerAuthGroup.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flpnlServerAuthSettings.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomLevelUpDown)).EndInit();
            this.flpnlMainWindow.ResumeLayout(false);
            this.flpnlMainWindow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flpnlButtons;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.Button ButtonHelp;
        private System.Windows.Forms.FlowLayoutPanel flpnlServerAuthGroup;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.FlowLayoutPanel flpnlMainWindow;
        private System.Windows.Forms.FlowLayoutPanel flpnlServerAuthSettings;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label zoomLevelLabel;
        private System.Windows.Forms.NumericUpDown zoomLevelUpDown;
        private System.Windows.Forms.ComboBox logLevelComboBox;
        private System.Windows.Forms.Label logLevelLabel;
        private System.Windows.Forms.CheckBox clearSessionCheckbox;
        private System.Windows.Forms.Label clearSessionLabel;
    }
}
