/*
 * Runs QboCotApp.exe as a separate process and checks its behaviour only through the files it
 * leaves behind: the day's app log, the settings XML, scan files, and the cache and log folders.
 * Each test first writes settings (or, on purpose, none), then runs the program with scan paths or
 * a settings path as arguments, and finally reads the log. Helpers on Env supply the home folders,
 * settings files, process runs and log reads. Scan creates small placeholder PDFs inside the home.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// QboCotApp.exe run as a process, each run with its own data home.
    public class QboCotAppTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so each case gets its own home; a test
        /// that needs a second clean state calls NewHome again.
        /// </summary>
        private readonly string home = Env.NewHome();

        private string Scan(string name)
        {
            string file = Path.Combine(home, name);
            // Only a PDF header is written, because the tests check logging and deletion, not the
            // file's content.
            File.WriteAllText(file, "%PDF-1.4");
            return file;
        }

        [Fact]
        public void B1_settings_are_clamped_and_logged_at_debug()
        {
            // A zoom of 150 must be logged as 100, so a zoom above range is clamped. Level 3 is
            // what makes Debug lines appear at all.
            Env.WriteSettings(Env.DataFolder(home), logLevel: 3, zoom: 150);
            Env.Run(home, "QboCotApp.exe");
            string log = Env.AppLog(home);
            Assert.Contains("Debug, Zoom= 100", log);
            Assert.Contains("Debug, LogLevel= 3", log);
            Assert.Contains("Debug, ServerUrl= http://localhost:1/", log);
        }

        [Fact]
        public void B1_missing_file_gives_defaults_in_memory_and_an_out_of_range_level_becomes_1()
        {
            Env.Run(home, "QboCotApp.exe");
            // Reading a missing settings file must not create one on disk.
            Assert.False(File.Exists(Path.Combine(Env.DataFolder(home), "QboPluginSettings.xml")));
            Assert.Contains("Error, Main: Arguments missing", Env.AppLog(home));

            string other = Env.NewHome();
            // Level 7 is out of range and, per the test name, falls back to 1. The asserts below
            // show that at this level Error lines are still written, but Debug and Info lines are
            // not.
            Env.WriteSettings(Env.DataFolder(other), logLevel: 7);
            Env.Run(other, "QboCotApp.exe");
            string log = Env.AppLog(other);
            Assert.Contains("Error, Main: Arguments missing", log);
            Assert.DoesNotContain("Debug,", log);
            Assert.DoesNotContain("Info,", log);

            string broken = Env.NewHome();
            // The truncated XML makes the import fail. The error is logged and the run still
            // reaches the argument check.
            File.WriteAllText(Path.Combine(Env.DataFolder(broken), "QboPluginSettings.xml"), "<QboPluginSettings><Zoom>9");
            Env.Run(broken, "QboCotApp.exe");
            Assert.Contains("Error, Import: ", Env.AppLog(broken));
            Assert.Contains("Error, Main: Arguments missing", Env.AppLog(broken));
        }

        [Fact]
        public void B2_empty_server_url_ends_before_the_scan()
        {
            Env.WriteSettings(Env.DataFolder(home), serverUrl: "");
            string scan = Scan("a.pdf");
            Env.Run(home, "QboCotApp.exe", scan);
            string log = Env.AppLog(home);
            Assert.Contains("A Server URL is required to continue.", log);
            // The absence of the args[0] line shows the program stopped before reading the scan
            // argument, and the file below is left in place.
            Assert.DoesNotContain("Main: args[0]", log);
            Assert.True(File.Exists(scan));
        }

        [Fact]
        public void B3_fake_scan_with_an_empty_list_shows_the_box()
        {
            // The settings path is passed as the only argument in place of a scan. The empty fake
            // list is what triggers the box.
            string settings = Env.WriteSettings(Path.Combine(home, "fake"), fakeScans: new string[0]);
            // Start is used instead of Run because the box blocks the program. The test waits for
            // the log line, then checks the process is still alive after one second.
            using (Process process = Env.Start(home, "QboCotApp.exe", settings))
            {
                try
                {
                    Assert.True(Env.WaitFor(() => Env.AppLog(home).Contains("A Fake Scan List is required to continue.")));
                    Assert.False(process.WaitForExit(1000), "the box should hold the program");
                }
                finally
                {
                    // Kill sits in finally so a failed assert cannot leave the blocked process
                    // running.
                    process.Kill();
                }
            }
            Assert.DoesNotContain("Main: args[0]", Env.AppLog(home));
        }

        [Fact]
        public void B4_no_arguments_ends()
        {
            Env.WriteSettings(Env.DataFolder(home));
            Env.Run(home, "QboCotApp.exe");
            string log = Env.AppLog(home);
            Assert.Contains("Main: Arguments missing or a previous instance is running.", log);
            Assert.DoesNotContain("Main: Cef settings", log);
        }

        [Fact]
        public void B5_scanned_files_are_logged_and_deleted()
        {
            Env.WriteSettings(Env.DataFolder(home));
            // The space in the first name checks that such a path is logged whole and still
            // deleted.
            string[] scans = { Scan("scan 1.pdf"), Scan("scan2.pdf") };
            Env.Run(home, "QboCotApp.exe", scans);
            string log = Env.AppLog(home);
            Assert.All(scans, s => Assert.Contains("Info, " + s, log));
            Assert.All(scans, s => Assert.False(File.Exists(s)));
            Assert.Contains("Main: scanned files deleted.", log);
        }

        [Fact]
        public void B5_fake_scan_files_are_kept()
        {
            string[] scans = { Scan("fake1.pdf"), Scan("fake2.pdf") };
            string settings = Env.WriteSettings(Path.Combine(home, "fake"), fakeScans: scans);
            // Unlike real scans, the files named in the fake list must survive the run.
            Env.Run(home, "QboCotApp.exe", settings);
            string log = Env.AppLog(home);
            Assert.Contains("FakeScanList= " + string.Join(", ", scans), log);
            Assert.Contains("Main: case of fake scan test", log);
            Assert.All(scans, s => Assert.True(File.Exists(s)));
        }

        /// <summary>
        /// With (false, 3 MB), a log over 2 MB is deleted. With (true, 10), the setting deletes
        /// even a small log. With (false, 10), neither applies and the log is kept.
        /// </summary>
        [Theory]
        [InlineData(false, 3 * 1024 * 1024, false)]
        [InlineData(true, 10, false)]
        [InlineData(false, 10, true)]
        public void B6_cache_is_cleared_once_and_cef_log_deleted_when_set_or_over_2MB(bool clearLog, int cefLogSize, bool cefLogKept)
        {
            string data = Env.DataFolder(home);
            Env.WriteSettings(data, clearCache: true, clearLog: clearLog);
            Directory.CreateDirectory(Path.Combine(data, "cef-cachedir", "Cache"));
            string cefLog = Path.Combine(Directory.CreateDirectory(Path.Combine(data, "log")).FullName, "cef.log");
            File.WriteAllBytes(cefLog, new byte[cefLogSize]);

            Env.Run(home, "QboCotApp.exe", Scan("a.pdf"));

            Assert.False(Directory.Exists(Path.Combine(data, "cef-cachedir")));
            // The flag is written back as false, so the cache is cleared only on the next run
            // after it is set.
            Assert.Equal("false", Env.ReadSettings(data).Element("CefClearCache").Value);
            Assert.Equal(cefLogKept, File.Exists(cefLog));
            Assert.Contains("Main: CefSharp initialized : version = ", Env.AppLog(home));
        }

        [Fact]
        public void B7_the_window_stops_at_the_ElementHost_under_Mono_with_the_error_logged()
        {
            Env.WriteSettings(Env.DataFolder(home));
            Env.Run(home, "QboCotApp.exe", Scan("a.pdf"));
            string[] lines = Env.AppLog(home).Split('\n');
            // FindIndex gives -1 when no line matches, so call > 0 both proves the line exists and
            // ensures it is not the first line.
            int call = System.Array.FindIndex(lines, l => l.Contains("Main: Calling QboConnectHelper.Execute"));
            Assert.True(call > 0);
            Assert.Contains("Error, Main: Exception = ", lines[call + 1]);
            Assert.Contains("WindowsFormsIntegration", lines[call + 1]);
            Assert.DoesNotContain(lines, l => l.Contains("browser window closed"));
        }

        [Fact]
        public void B8_todays_log_is_reused_and_a_log_folder_over_20MB_cleared()
        {
            string logFolder = Directory.CreateDirectory(Path.Combine(Env.DataFolder(home), "log")).FullName;
            // Today's log name is a two-digit year, month and day followed by app.log.
            string today = Path.Combine(logFolder, System.DateTime.Now.ToString("yyMMdd") + "app.log");
            File.WriteAllText(today, "earlier line\n");
            Env.WriteSettings(Env.DataFolder(home), logLevel: 1);
            Env.Run(home, "QboCotApp.exe");
            // An existing log for today is appended to, not replaced.
            Assert.StartsWith("earlier line\n", Env.AppLog(home));
            Assert.Contains("Main: Arguments missing", Env.AppLog(home));

            string old = Path.Combine(logFolder, "200101app.log");
            // At 21 MB the folder exceeds 20 MB, so the whole folder is cleared. Today's log is
            // then recreated without the earlier line and is the only file left.
            File.WriteAllBytes(old, new byte[21 * 1024 * 1024]);
            Env.Run(home, "QboCotApp.exe");
            Assert.False(File.Exists(old));
            Assert.DoesNotContain("earlier line", Env.AppLog(home));
            Assert.Equal(new[] { today }, Directory.GetFiles(logFolder));
        }
    }
}
