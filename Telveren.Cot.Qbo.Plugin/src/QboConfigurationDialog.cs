/*
 * Lets the user view and change the plug-in's zoom, log level and clear-session choice, with
 * QboPluginSettings as the store. Load copies the stored values into the controls, and the OK
 * handler rounds the zoom, writes each value back, saves and closes. Closing goes through
 * FormClosing, which keeps the dialog open when the OK handler has flagged an error. Help opens a
 * user guide found under the configured server URL.
 */
using Telveren.Cot.Qbo.PluginLib;
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace Telveren.Cot.Qbo.Plugin
{
    public partial class QboConfigurationDialog : Form
    {
        public QboConfigurationDialog()
        {
            InitializeComponent();
        }

        private void QboConfigurationDialog_Load(object sender, System.EventArgs e)
        {
            zoomLevelUpDown.Value = QboPluginSettings.GetZoom();

            logLevelComboBox.Items.Clear();
            foreach (Logger.LogLevel logLevel in Enum.GetValues(typeof(Logger.LogLevel)))
            {
                logLevelComboBox.Items.Add(Logger.LogLevels[logLevel]);
            }
            logLevelComboBox.SelectedItem = QboPluginSettings.GetLogLevelEnum();

            clearSessionCheckbox.Checked = QboPluginSettings.GetCefClearCache();
        }

        /// <summary>
        /// Set by the OK handler and read by FormClosing. The OK button's DialogResult closes the
        /// form after the click, and a true value here cancels that close.
        /// </summary>
        private bool CancelClose = false;

        private bool ValidateSettings()
        {
            // Rounds to a whole number for the integer setting, using banker's rounding: 80.4
            // gives 80, 80.5 gives 80 and 80.6 gives 81.
            zoomLevelUpDown.Value = decimal.Round(zoomLevelUpDown.Value);
            return true;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
            {
                CancelClose = true;
                return;
            }
            CancelClose = false;

            try
            {
                QboPluginSettings.SetZoom(decimal.ToInt32(zoomLevelUpDown.Value));
                String selectedLevel = logLevelComboBox.SelectedItem.ToString();
                // The selected display text is matched against each level's text; if it matches
                // none, the stored level is left unchanged.
                if (selectedLevel.Equals(Logger.LogLevels[Logger.LogLevel.Debug]))
                    QboPluginSettings.SetLogLevel((int)Logger.LogLevel.Debug);
                if (selectedLevel.Equals(Logger.LogLevels[Logger.LogLevel.Information]))
                    QboPluginSettings.SetLogLevel((int)Logger.LogLevel.Information);
                if (selectedLevel.Equals(Logger.LogLevels[Logger.LogLevel.None]))
                    QboPluginSettings.SetLogLevel((int)Logger.LogLevel.None);
                if (selectedLevel.Equals(Logger.LogLevels[Logger.LogLevel.Error]))
                    QboPluginSettings.SetLogLevel((int)Logger.LogLevel.Error);
                QboPluginSettings.SetCefClearCache(clearSessionCheckbox.Checked);
                QboPluginSettings.SaveCurrent();
                Close();
            }
            catch (FormatException fe)
            {
                CancelClose = true;
                this.Invoke(new MethodInvoker(
                    delegate
                    {
                        System.Windows.Forms.MessageBox.Show(this, fe.Message, String.Format("Invalid {0} or {1}", zoomLevelLabel.Text, logLevelLabel.Text), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
            }
        }

        private void QboConfigurationDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cleared after each use so that a later Cancel or window close is not blocked.
            e.Cancel = CancelClose;
            CancelClose = false;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // The guide path is appended with no separator, so the server URL needs a trailing
                // slash for the two to join into one path.
                String url = QboPluginSettings.GetServerUrl() + "doc/userguide-plugin.pdf";
                Process.Start(url);
            }
            catch (Exception exc)
            {
                this.Invoke(new MethodInvoker(
                    delegate
                    {
                        System.Windows.Forms.MessageBox.Show(this, exc.Message, "Error trying to open User Guide PDF in default browser.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
            }
        }
    }
}
