/*
 * Calls QboCotPlugin through ICOTPlugin2 in the order a host does, either in this process or
 * through a separate CotHost.exe run under Mono with its own data home. Each test gets a new
 * plug-in, connected in the constructor and disconnected and disposed in Dispose. Settings reach
 * the in-process plug-in through Import from a per-test "given" folder, and the plug-in keeps them
 * in the data folder under Env.InProcessHome, where the tests read them back. The settings dialog
 * is modal, so WithDialog scripts it from a timer that runs inside the dialog's own message loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using COTPluginIF;
using Telveren.Cot.Qbo.Plugin;
using Telveren.Cot.Qbo.PluginLib;
using Xunit;

namespace Tests
{
    /// The plug-in called through ICOTPlugin2 as the host calls it: inside the test process, or
    /// through the host stand-in CotHost.exe.
    public class PluginTests : IDisposable
    {
        private readonly ICOTPlugin2 plugin = new QboCotPlugin();
        /// <summary>
        /// This is where the in-process plug-in keeps QboPluginSettings.xml; the dialog, export and
        /// settings tests read this file to see what was saved.
        /// </summary>
        private readonly string data = Env.DataFolder(Env.InProcessHome);
        /// <summary>
        /// This is a new temporary home for each test instance; its "given" subfolder is the source
        /// that Store and C10 import from.
        /// </summary>
        private readonly string given = Path.Combine(Env.NewHome(), "given");

        public PluginTests()
        {
            Assert.Equal(0, plugin.Connect());
        }

        public void Dispose()
        {
            plugin.Disconnect();
            ((IDisposable)plugin).Dispose();
        }

        /// Stores these settings through Import, as a host would.
        private void Store(int logLevel = 2, int zoom = 80, string serverUrl = "http://localhost:1/", bool clearCache = false)
        {
            // The arguments are positional and match WriteSettings' order: folder, level, zoom,
            // server URL, clear-cache.
            Env.WriteSettings(given, logLevel, zoom, serverUrl, clearCache);
            Assert.Equal(0, plugin.Import(given));
        }

        /// Shows the settings dialog and acts on it once it is open.
        private void WithDialog(Action<QboConfigurationDialog> act)
        {
            // ShowSetting blocks until the dialog closes, so any failure inside act is kept here
            // and rethrown only after ShowSetting has returned.
            Exception failure = null;
            using (var timer = new Timer { Interval = 100 })
            {
                // A Windows Forms timer ticks on this thread while the modal dialog pumps
                // messages, and it polls every 100 ms until a visible QboConfigurationDialog
                // exists.
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<QboConfigurationDialog>().FirstOrDefault(f => f.Visible);
                    if (dialog == null)
                        return;
                    // The timer is stopped before act runs, so act runs once even if it opens
                    // further modal windows that keep ticks flowing.
                    timer.Stop();
                    try
                    {
                        act(dialog);
                    }
                    catch (Exception ex)
                    {
                        // On failure the dialog is closed so that ShowSetting returns; on success
                        // act itself must close the dialog, through OK or Cancel.
                        failure = ex;
                        dialog.Close();
                    }
                };
                timer.Start();
                Assert.Equal(0, plugin.ShowSetting(Guid.Empty, IntPtr.Zero));
            }
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // The search runs through nested containers, and Single throws unless exactly one
            // control has that name.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void C1_listing_and_lifecycle()
        {
            Assert.Equal("Plug-in for QBO", plugin.Name);
            Assert.False(string.IsNullOrEmpty(plugin.Description));
            Assert.Equal(plugin.Description, plugin.Title);
            // The version must have four numeric parts, the last with exactly three digits, for
            // example 1.2.3.045.
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d{3}$", plugin.Version);
            Assert.EndsWith("QuickBooks_Online_white_btn_64x64.ico", plugin.Icon);
            Assert.True(plugin.ShowSettingButton && plugin.ShowCommonSettingButton && plugin.IsExecutable
                && plugin.ShowSettingsSummary && plugin.ShowFileNameSetting && plugin.ShowFileTypeSetting);
            Guid id = Guid.Empty, copy = Guid.Empty;
            Assert.Equal(0, plugin.SetLanguageID(1041));
            Assert.Equal(0, plugin.CreateID(ref id));
            // CopyID must hand back a new ID, not the source ID, as the NotEqual below checks.
            Assert.Equal(0, plugin.CopyID(id, ref copy));
            Assert.NotEqual(Guid.Empty, id);
            Assert.NotEqual(id, copy);
            Assert.Equal(0, plugin.DeleteID(id));
        }

        [Theory]
        [InlineData("pdf", true)]
        [InlineData("PDF", true)]
        [InlineData(".pdf", false)]
        [InlineData("tif", false)]
        [InlineData(null, false)]
        public void C2_supported_file_types(string extension, bool supported)
        {
            // The ref value starts as the opposite of the expected answer, so the test passes only
            // if the method writes it. The cases show that the check ignores case, that a leading
            // dot is rejected, and that null gives false.
            bool enabled = !supported;
            Assert.Equal(0, plugin.IsSupportedFileType(extension, ref enabled));
            Assert.Equal(supported, enabled);
        }

        [Theory]
        [InlineData("None", 0)]
        [InlineData("Error", 1)]
        [InlineData("Info", 2)]
        [InlineData("Debug", 3)]
        public void C3_dialog_ok_saves_zoom_level_and_clear_session(string levelName, int level)
        {
            // The stored level always differs from the level chosen in the dialog (3 when level 2
            // is tested, else 2), so the saved value proves that the combo box choice was written.
            Store(logLevel: level == 2 ? 3 : 2, zoom: 90);
            WithDialog(dialog =>
            {
                Assert.Equal(90, Find<NumericUpDown>(dialog, "zoomLevelUpDown").Value);
                Find<NumericUpDown>(dialog, "zoomLevelUpDown").Value = 65;
                Find<ComboBox>(dialog, "logLevelComboBox").SelectedItem = levelName;
                Find<CheckBox>(dialog, "clearSessionCheckbox").Checked = true;
                Find<Button>(dialog, "ButtonOk").PerformClick();
            });
            var saved = Env.ReadSettings(data);
            Assert.Equal("65", saved.Element("Zoom").Value);
            Assert.Equal(level.ToString(), saved.Element("LogLevel").Value);
            // The clear-session box is saved as the CefClearCache element.
            Assert.Equal("true", saved.Element("CefClearCache").Value);
        }

        [Fact]
        public void C3_dialog_shows_the_stored_values_and_cancel_saves_nothing()
        {
            Store(logLevel: 3, zoom: 70, clearCache: true);
            string before = File.ReadAllText(Path.Combine(data, "QboPluginSettings.xml"));
            WithDialog(dialog =>
            {
                Assert.Equal(70, Find<NumericUpDown>(dialog, "zoomLevelUpDown").Value);
                // Stored level 3 must appear under the name "Debug"; the items list fixes the
                // order, so index and level match from 0 to 3.
                Assert.Equal("Debug", Find<ComboBox>(dialog, "logLevelComboBox").SelectedItem);
                Assert.Equal(new[] { "None", "Error", "Info", "Debug" }, Find<ComboBox>(dialog, "logLevelComboBox").Items.Cast<string>());
                Assert.True(Find<CheckBox>(dialog, "clearSessionCheckbox").Checked);
                Find<NumericUpDown>(dialog, "zoomLevelUpDown").Value = 99;
                Find<Button>(dialog, "ButtonCancel").PerformClick();
            });
            // Cancel must leave the file byte for byte as it was, even though zoom was changed to
            // 99 first.
            Assert.Equal(before, File.ReadAllText(Path.Combine(data, "QboPluginSettings.xml")));

            // With the file cut off as broken XML, the dialog must still open, and the test
            // expects the clear-session box checked, the value last stored through Import.
            File.WriteAllText(Path.Combine(data, "QboPluginSettings.xml"), "<QboPluginSettings><Zoom>9");
            WithDialog(dialog =>
            {
                Assert.True(Find<CheckBox>(dialog, "clearSessionCheckbox").Checked);
                Find<Button>(dialog, "ButtonCancel").PerformClick();
            });
        }

        [Fact]
        public void C3_help_shows_the_error_box_when_no_browser_opens_the_guide()
        {
            // This Mono opens no URL through the shell, so Help takes its error branch here.
            Store(serverUrl: "http://localhost:4/");
            string boxTitle = null;
            WithDialog(dialog =>
            {
                // This timer starts before the Help click because the message box that the click
                // opens is modal and blocks PerformClick. The timer's ticks run inside that box's
                // loop, which records its title and closes it.
                using (var closer = new Timer { Interval = 100 })
                {
                    closer.Tick += (s, e) =>
                    {
                        // Any visible form other than the dialog is taken as the error box.
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != dialog && f.Visible);
                        if (box == null)
                            return;
                        closer.Stop();
                        boxTitle = box.Text;
                        box.Close();
                    };
                    closer.Start();
                    Find<Button>(dialog, "ButtonHelp").PerformClick();
                }
                Find<Button>(dialog, "ButtonCancel").PerformClick();
            });
            Assert.Equal("Error trying to open User Guide PDF in default browser.", boxTitle);
        }

        [Fact]
        public void C4_summary_through_the_host()
        {
            string home = Env.NewHome();
            // The settings are written straight into the host's data folder, which the new process
            // reads when it starts; level 2 must be shown as "2 (Info)".
            Env.WriteSettings(Env.DataFolder(home), logLevel: 2, zoom: 75, serverUrl: "http://localhost:5/");
            string output = Env.Run(home, "CotHost.exe", "summary");
            Assert.Contains("Server URL: http://localhost:5/" + Environment.NewLine + "Log Level: 2 (Info)" + Environment.NewLine + "Zoom Level: 75", output);
        }

        [Fact]
        public void C5_execute_through_the_host_hands_every_listed_file_to_QboCotApp()
        {
            string home = Env.NewHome();
            Env.WriteSettings(Env.DataFolder(home));
            // One name holds a space, to check that paths with spaces survive the hand-off.
            string[] scans = { Path.Combine(home, "scan 1.pdf"), Path.Combine(home, "scan2.pdf") };
            foreach (string scan in scans)
                File.WriteAllText(scan, "%PDF-1.4");
            // The empty argument becomes a blank line in CotHost's list file. The log must show
            // only args[0] and args[1], so blank lines must not be passed on.
            Env.Run(home, "CotHost.exe", "execute", scans[0], "", scans[1]);
            string log = Env.AppLog(home);
            Assert.Contains("Main: args[0] = " + scans[0], log);
            Assert.Contains("Main: args[1] = " + scans[1], log);
            Assert.DoesNotContain("Main: args[2]", log);
            // CotHost passes true for deleting files, so every listed scan must be gone after
            // execution.
            Assert.All(scans, s => Assert.False(File.Exists(s)));
            // The plug-in log, named by date as yyMMdd.log, records that QboCotApp ended with exit
            // code 0.
            Assert.Contains("Execute: Process exited normally? Process ExitCode: \"0\".", Env.PluginLog(home));
        }

        [Fact]
        public void C6_export_then_import_and_import_without_the_file()
        {
            Store(logLevel: 2, zoom: 66, serverUrl: "http://localhost:6/");
            string exported = Env.NewHome();
            // Export must write a complete QboPluginSettings.xml into the target folder.
            Assert.Equal(0, plugin.Export(exported));
            Assert.Equal("66", Env.ReadSettings(exported).Element("Zoom").Value);
            Assert.Equal("http://localhost:6/", Env.ReadSettings(exported).Element("ServerUrl").Value);

            Store(zoom: 77);
            // Importing the exported file must restore 66 in memory and in the data folder,
            // overwriting the 77 just stored.
            Assert.Equal(0, plugin.Import(exported));
            Assert.Equal(66, QboPluginSettings.GetZoom());
            Assert.Equal("66", Env.ReadSettings(data).Element("Zoom").Value);

            QboPluginSettings.SetZoom(90);
            // A folder without the settings file makes Import throw FileNotFoundException, after
            // writing a line to the plug-in log.
            Assert.Throws<FileNotFoundException>(() => plugin.Import(Env.NewHome()));
            Assert.Contains("Import: QboPluginSettings.xml not found in ", Env.PluginLog(Env.InProcessHome));
            // The failed import must leave both copies alone: the file keeps 66 and memory keeps
            // the 90 just set, so after this the two differ.
            Assert.Equal("66", Env.ReadSettings(data).Element("Zoom").Value);
            Assert.Equal(90, QboPluginSettings.GetZoom());
        }

        [Fact]
        public void C7_link_button_and_label_then_the_site_is_opened()
        {
            Guid id = Guid.Empty;
            bool show = false;
            string label = null;
            Assert.Equal(0, plugin.ShowLinkButton(id, ref show));
            Assert.Equal(0, plugin.LinkLabel(id, ref label));
            Assert.True(show);
            Assert.Equal("Open QuickBooks Online", label);
            // The site goes to Process.Start, which this Mono cannot hand to a browser.
            Assert.Throws<System.ComponentModel.Win32Exception>(() => plugin.ClickedLinkButton(id));
        }

        [Fact]
        public void C8_logger_writes_up_to_the_settings_level_with_format_arguments()
        {
            // Level 1 is stored through Import, and the plug-in's Logger must follow it, writing
            // only errors.
            Store(logLevel: 1);
            string marker = Guid.NewGuid().ToString("N");
            Logger.LogDebug("debug " + marker);
            Logger.LogInformation("info " + marker);
            Logger.LogError("{0}: {1}", typeof(PluginTests), "error " + marker, "two\r\nlines");
            Logger.LogError("{no arguments} " + marker);
            // The plug-in log file is named by today's date, for example 240131.log; the checks
            // match AppLogger's format in AppLibTests.
            string log = Env.Log(Env.InProcessHome, DateTime.Now.ToString("yyMMdd") + ".log");
            Assert.Contains("Error, {no arguments} " + marker, log);
            Assert.DoesNotContain("debug " + marker, log);
            Assert.DoesNotContain("info " + marker, log);
            Assert.Contains("Error, error " + marker + ": two lines, Tests.PluginTests", log);
        }

        [Fact]
        public void C9_settings_rules()
        {
            string home = Env.NewHome();
            // In a home with no settings file, running the host must create one with zoom 80 and
            // level 1.
            Env.Run(home, "CotHost.exe", "summary");
            var defaults = Env.ReadSettings(Env.DataFolder(home));
            Assert.Equal("80", defaults.Element("Zoom").Value);
            Assert.Equal("1", defaults.Element("LogLevel").Value);

            string broken = Env.NewHome();
            File.WriteAllText(Path.Combine(Env.DataFolder(broken), "QboPluginSettings.xml"), "<QboPluginSettings><Zoom>9");
            // A broken file must give the defaults, level 1 and zoom 80, to the summary, and the
            // next assertion requires the broken text to stay on disk, not overwritten.
            Assert.Contains("Log Level: 1 (Error)" + Environment.NewLine + "Zoom Level: 80", Env.Run(broken, "CotHost.exe", "summary"));
            Assert.Equal("<QboPluginSettings><Zoom>9", File.ReadAllText(Path.Combine(Env.DataFolder(broken), "QboPluginSettings.xml")));

            Store();
            QboPluginSettings.SetZoom(40);
            // SetZoom clamps into 60 to 100: 40 becomes 60 and 120 becomes 100.
            Assert.Equal(60, QboPluginSettings.GetZoom());
            QboPluginSettings.SetZoom(120);
            Assert.Equal(100, QboPluginSettings.GetZoom());
            QboPluginSettings.SetLogLevel(3);
            // Setting 3 first shows that 4 is not ignored: it replaces the 3 with 1, the same
            // fallback as -1, which reads back as "Error".
            QboPluginSettings.SetLogLevel(4);
            Assert.Equal(1, QboPluginSettings.GetLogLevel());
            QboPluginSettings.SetLogLevel(-1);
            Assert.Equal("Error", QboPluginSettings.GetLogLevelEnum());

            Assert.False(QboPluginSettings.GetCefClearCache());
            // The file is written directly, without Import or Load, and GetCefClearCache is
            // expected to return the new value at once.
            Env.WriteSettings(data, clearCache: true);
            Assert.True(QboPluginSettings.GetCefClearCache());
        }

        [Fact]
        public void C10_what_the_plugin_saves_QboCotApp_reads()
        {
            string home = Env.NewHome();
            Env.WriteSettings(given, logLevel: 3, zoom: 64, serverUrl: "http://localhost:7/");
            // CotHost imports into the new home's data folder, and QboCotApp, started without
            // arguments in the same home, must read that file.
            Env.Run(home, "CotHost.exe", "import", given);
            Env.Run(home, "QboCotApp.exe");
            string log = Env.AppLog(home);
            // Level 3 enables debug lines, so QboCotApp's logging of the imported zoom, level and
            // URL shows what it read.
            Assert.Contains("Debug, Zoom= 64", log);
            Assert.Contains("Debug, LogLevel= 3", log);
            Assert.Contains("Debug, ServerUrl= http://localhost:7/", log);
        }
    }
}
