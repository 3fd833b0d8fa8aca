/*
 * Implements the host's plug-in interface as a COM class that the host creates, queries for
 * settings text and flags, and calls to run jobs on files. Settings are held by QboPluginSettings
 * and edited through a dialog this class creates and disposes. Execute turns a list file into a
 * quoted command line, runs a helper executable beside the assembly and waits for it. The
 * interface methods return S_OK whenever they return, so the host sees no failure from Execute;
 * problems there go only to the log.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telveren.Cot.Qbo.PluginLib;

namespace Telveren.Cot.Qbo.Plugin
{
    #region QboCotPlugin

    /// <summary>
    /// The GUID and ProgId are the COM identity by which the host registers and creates this class,
    /// so changing them breaks existing registrations; ClassInterfaceType.None exposes only the
    /// implemented interfaces.
    /// </summary>
    [Guid("FABAB622-D2FF-462B-B612-5306F1717813")]
    [ClassInterface(ClassInterfaceType.None), ProgId("Telveren.Cot.Qbo.Plugin.QboCotPlugin")]
    public class QboCotPlugin : COTPluginIF.ICOTPlugin2, IDisposable
    {
        /// <summary>
        /// The last dialog shown, kept so it can be disposed when the next one is made or when this
        /// object is disposed.
        /// </summary>
        private QboConfigurationDialog m_qboConfigDialog = null;

        #region COTPluginIF

        public int Connect()
        {
            Logger.LogInformation("===================================================", null);
            Logger.LogInformation("Connect()", this.GetType());
            return CotPluginUtility.S_OK;
        }

        public int Disconnect()
        {
            Logger.LogInformation("Disconnect()", this.GetType());
            return CotPluginUtility.S_OK;
        }

        public int SetLanguageID(UInt16 LanguageID)
        {
            Logger.LogInformation("SetLanguageID(" + LanguageID + ")", this.GetType());
            return CotPluginUtility.S_OK;
        }

        /// <summary>
        /// Each new configuration gets a fresh GUID; no per-ID state is stored, which is why
        /// DeleteID only logs.
        /// </summary>
        public int CreateID(ref System.Guid newid)
        {
            newid = Guid.NewGuid();
            Logger.LogDebug("CreateID(ref Guid newid) returned ref Guid " + newid.ToString() + ")", this.GetType());
            return CotPluginUtility.S_OK;
        }

        public int DeleteID(System.Guid id)
        {
            Logger.LogDebug("DeleteID(" + id.ToString() + ")", this.GetType());
            return CotPluginUtility.S_OK;
        }

        /// <summary>
        /// The copy gets a new GUID unrelated to srcid; nothing is copied because no settings are
        /// kept per ID.
        /// </summary>
        public int CopyID(System.Guid srcid, ref System.Guid dstid)
        {
            dstid = Guid.NewGuid();
            Logger.LogDebug("CopyID(" + srcid.ToString() + "->" + dstid.ToString() + ")", this.GetType());
            return CotPluginUtility.S_OK;
        }

        /// <summary>
        /// The id is ignored, so every configuration opens the same shared settings dialog.
        /// </summary>
        public int ShowSetting(System.Guid id, IntPtr hWindow)
        {
            return ShowCommonSetting(hWindow);
        }

        public int ShowCommonSetting(System.IntPtr /* UInt32 */ hWindow)
        {
            Logger.LogDebug("ShowCommonSetting(IntPtr hWindow)", this.GetType());
            // A new dialog is made each time, so Load rereads the current stored settings. The
            // previous one is released first.
            if (m_qboConfigDialog != null) m_qboConfigDialog.Dispose();
            m_qboConfigDialog = new QboConfigurationDialog();
            // WindowWrapper makes the host's raw window handle the owner, so the dialog is modal
            // over the host and centered on it; ShowDialog blocks until it closes.
            m_qboConfigDialog.ShowDialog(new WindowWrapper(hWindow));
            return CotPluginUtility.S_OK;
        }

        public int IsSupportedFileType(string Extension, ref bool bEnable)
        {
            // Matches the bare extension without a dot, ignoring case: "PDF" and "pdf" give true,
            // while ".pdf" and null give false.
            bEnable = (Extension != null && Extension.ToLower(System.Globalization.CultureInfo.CurrentCulture).Equals("pdf"));
            Logger.LogDebug("IsSupportedFileType(" + Extension + ") " + bEnable.ToString(), this.GetType());

            return CotPluginUtility.S_OK;
        }

        /// <summary>
        /// Treats filelist as the path of a UTF-8 text file with one file name per line, and
        /// returns those names quoted and joined by spaces for a command line. The result starts
        /// and ends with a space, so lines a b.pdf and c.pdf give a space, "a b.pdf", a space,
        /// "c.pdf" and a final space.
        /// </summary>
        private string ParseFileList(string filelist)
        {
            string filenames = " ";
            try
            {
                // Commas in the list file's path are turned into spaces before the file is opened,
                // so the file must exist under the path in that changed form.
                filelist = filelist.Replace(',', ' ');
                using (StreamReader reader = new StreamReader(filelist, System.Text.Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (String.IsNullOrWhiteSpace(line))
                            continue;
                        filenames = filenames + QuoteArgument(line) + " ";
                    }
                }
                Logger.LogDebug("ParseFileList(string filelist) = " + filenames);
            }
            catch (Exception ex)
            {
                // On any error, such as a missing list file, the names gathered so far are still
                // returned, which may be just the single leading space.
                Logger.LogInformation("ParseFileList: Exception = " + ex.Message + " : " + ex.StackTrace, null);
            }
            return filenames;
        }

        /// <summary>
        /// Wraps one argument in double quotes so that standard Windows argument parsing reads it
        /// back unchanged. Backslashes are counted and held back. Before a quote they are doubled
        /// and one more is added to escape the quote. Before any other character they stay as they
        /// are. At the end they are doubled so they do not escape the closing quote. For example,
        /// C:\dir\ becomes "C:\dir\\" and a\"b becomes "a\\\"b".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        public int Execute(System.Guid id, string filelist, bool bfiledelete, System.IntPtr /* uint */ hWindow)
        {
            try
            {
                Logger.LogInformation("Execute: Entering...", this.GetType());
                Logger.LogInformation("Execute: Filelist string: " + filelist);

                using (var process = new System.Diagnostics.Process())
                {
                    try
                    {
                        // The helper is expected beside this assembly; if resolving the assembly
                        // location throws, a fixed install path is used instead.
                        process.StartInfo.FileName = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\QboCotApp.exe";
                    }
                    catch (Exception ex)
                    {
                        process.StartInfo.FileName = @"C:\Program Files (x86)\Northwind Imaging\QboCotApp.exe";
                        Logger.LogInformation("Execute: Exception = " + ex.Message + " : " + ex.StackTrace, null);
                    }
                    Logger.LogDebug("Execute: " + process.StartInfo.FileName);

                    process.StartInfo.Arguments = ParseFileList(filelist);
                    // Shell execution is turned off so that the executable is started directly and
                    // CreateNoWindow takes effect.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = true;
                    try
                    {
                        Logger.LogDebug("Execute: Starting Process...");
                        process.Start();
                        Logger.LogDebug("Execute: Process started.");
                        // 240 minutes is 14,400,000 ms, so this plug-in call blocks for up to four
                        // hours while the helper runs.
                        process.WaitForExit(240 * 60000);        // (Milliseconds)
                        if (process.HasExited)
                            Logger.LogDebug($"Execute: Process exited normally? Process ExitCode: \"{process.ExitCode}\".");
                        else
                        {
                            // After the timeout the helper is asked to close its main window. The
                            // process is not killed here, and any failure of that request is
                            // ignored.
                            Logger.LogError("Execute: Process timed out? Process has not exited.");
                            try
                            {
                                process.CloseMainWindow();
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Execute: Exception = " + ex.Message + " : " + ex.StackTrace, null);
                        try
                        {
                            process.CloseMainWindow();
                            // A process that never started or still runs has no exit code.
                            Logger.LogError($"Execute: Exception Process Return Code = {process.ExitCode}");
                        }
                        catch
                        {
                        }
                    }
                }

                Logger.LogInformation("Execute: Leaving.", this.GetType());
            }
            catch (Exception ex)
            {
                // Anything not handled inside is logged here, so Execute does not throw to the
                // host.
                Logger.LogError("Exception = " + ex.Message + " : " + ex.StackTrace, null);
            }
            return CotPluginUtility.S_OK;
        }

        public int SettingsSummary(System.Guid id, ref string Text)
        {
            String url = QboPluginSettings.GetServerUrl();
            var ssb = new System.Text.StringBuilder();

            ssb.Append("Server URL: ");
            // A null server URL puts an error line in the summary in place of the address.
            if (url != null)
            {
                ssb.AppendLine(url);
            }
            else
            {
                ssb.AppendLine("Error: Server URL must be a valid URL.");
            }

            // The log level is shown both as its stored number and as its enum value.
            ssb.AppendLine(String.Format("Log Level: {0} ({1})", QboPluginSettings.GetLogLevel(), QboPluginSettings.GetLogLevelEnum()));
            ssb.AppendLine(String.Format("Zoom Level: {0}", QboPluginSettings.GetZoom()));

            Text = ssb.ToString();
            Logger.LogInformation(Text + ": SettingsSummary", this.GetType());
            return CotPluginUtility.S_OK;
        }

        public int Import(string folderPath)
        {
            // Errors from the settings import or export are not caught here, so they reach the
            // caller.
            QboPluginSettings.Import(folderPath);
            Logger.LogInformation("Import: Imported settings from \"" + folderPath + "\"", this.GetType());
            return CotPluginUtility.S_OK;
        }

        public int Export(string folderPath)
        {
            QboPluginSettings.Export(folderPath);
            Logger.LogInformation("Export: Exported settings to \"" + folderPath + "\"", this.GetType());
            return CotPluginUtility.S_OK;
        }

        public int ShowLinkButton(System.Guid id, ref bool bShow)
        {
            // The host is told to show a link button, labelled by LinkLabel, whose click runs
            // ClickedLinkButton.
            bShow = true;
            return CotPluginUtility.S_OK;
        }

        public int LinkLabel(System.Guid id, ref string Text)
        {
            Text = "Open QuickBooks Online";

            return CotPluginUtility.S_OK;
        }

        public int ClickedLinkButton(System.Guid id)
        {
            Process.Start("https://qbo.intuit.com/");  // Open in user web browser.

            return CotPluginUtility.S_OK;
        }
        #endregion

        #region Dispose (protected virtual void Dispose(bool disposing))
        public void Dispose()
        {
            // Standard dispose pattern: https://msdn.microsoft.com/en-us/library/fs2xkftw%28v=vs.110%29.aspx
            Dispose(true);
            // Finalization is suppressed because Dispose(true) has already released the dialog, so
            // the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives the base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        protected virtual void Dispose(bool disposing)
        {
            // The dialog is a managed object, so it is only disposed on the explicit Dispose path
            // and never from the finalizer.
            if (disposing)
            {
                if (m_qboConfigDialog != null) m_qboConfigDialog.Dispose();
            }
        }

        ~QboCotPlugin()
        {
            Dispose(false);
        }
        #endregion

        #region プロパティ
        public string Name
        {
            get
            {
                var attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                // Reads the first title attribute of this assembly; if the assembly has none,
                // indexing [0] throws.
                return (attributes[0] as System.Reflection.AssemblyTitleAttribute).Title;
            }
        }
        public string Title
        {
            get
            {
                var attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
                return (attributes[0] as System.Reflection.AssemblyDescriptionAttribute).Description;
            }
        }
        public string Description
        {
            get
            {
                var attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
                return (attributes[0] as System.Reflection.AssemblyDescriptionAttribute).Description;
            }
        }
        public string Version
        {
            get {
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision.ToString("000"));
            }
        }
        public string Icon
        {
            get { return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\QuickBooks_Online_white_btn_64x64.ico"; }
        }
        /// <summary>
        /// These flags are constant, so the host always shows the setting, summary, file name and
        /// file type options and may execute the plug-in.
        /// </summary>
        public bool ShowSettingButton
        {
            get { return true; }
        }
        public bool ShowCommonSettingButton
        {
            get { return true; }
        }
        public bool IsExecutable
        {
            get { return true; }
        }
        public bool ShowSettingsSummary
        {
            get { return true; }
        }
        public bool ShowFileNameSetting
        {
            get { return true; }
        }
        public bool ShowFileTypeSetting
        {
            get { return true; }
        }
        #endregion

    }

    /// <summary>
    /// Adapts a raw window handle from the host to IWin32Window so it can be passed as the owner of
    /// a WinForms dialog.
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
    #endregion
}
