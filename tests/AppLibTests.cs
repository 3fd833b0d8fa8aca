/*
 * Exercises the application library inside the test process: QboPluginSettings loading a given
 * file, AppLogger filtering by level, QboCotAppConfig reading JSON, and the control extension that
 * runs an action on a control's thread. QboPluginSettings and the logger are static, so each test
 * first loads its own settings file, written into a fresh temporary folder. Log output is read
 * back from Env.InProcessHome, which Env's static constructor makes the data home through
 * XDG_CONFIG_HOME.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.MinimalExample.WinForms.Controls;
using Telveren.Cot.Qbo.AppLib;
using Xunit;

namespace Tests
{
    /// 003 and ControlExtensions, called inside the test process.
    public class AppLibTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes into its own new
        /// temporary home.
        /// </summary>
        private readonly string folder = Path.Combine(Env.NewHome(), "given");

        [Fact]
        public void B1_load_of_a_given_path_forces_it_and_normalises_zoom_and_level()
        {
            QboPluginSettings.Load(Env.WriteSettings(folder, logLevel: 2, zoom: 70, serverUrl: "http://localhost:2/"));
            Assert.Equal("http://localhost:2/", QboPluginSettings.GetServerUrl());
            Assert.Equal("Info", QboPluginSettings.GetLogLevelEnum());

            // Out-of-range values are expected to be corrected on load: zoom 40 is raised to the
            // floor of 60, and level -1 falls back to 1 (Error).
            QboPluginSettings.Load(Env.WriteSettings(folder, logLevel: -1, zoom: 40));
            Assert.Equal(60, QboPluginSettings.GetZoom());
            Assert.Equal(1, QboPluginSettings.GetLogLevel());

            // Zoom 101 is capped at 100, but level 4 is not capped at 3: it falls back to 1 like
            // any level outside 0 to 3.
            QboPluginSettings.Load(Env.WriteSettings(folder, logLevel: 4, zoom: 101));
            Assert.Equal(100, QboPluginSettings.GetZoom());
            Assert.Equal(1, QboPluginSettings.GetLogLevel());
        }

        [Fact]
        public void B8_app_logger_writes_up_to_the_settings_level_with_format_arguments()
        {
            // Level 1 lets only errors through, so the debug and information lines below must be
            // missing from the log.
            QboPluginSettings.Load(Env.WriteSettings(folder, logLevel: 1));
            string marker = Guid.NewGuid().ToString("N");
            AppLogger.LogDebug("debug " + marker);
            AppLogger.LogInformation("info " + marker);
            // The type goes in as the first argument after the format, but the expected line shows
            // it appended after the text, and the CR LF inside an argument is written as one
            // space.
            AppLogger.LogError("{0}: {1}", typeof(AppLibTests), "error " + marker, "two\r\nlines");
            // Braces with no arguments must be written as they stand rather than failing as a
            // format string.
            AppLogger.LogError("{no arguments} " + marker);
            string log = Env.AppLog(Env.InProcessHome);
            Assert.Contains("Error, {no arguments} " + marker, log);
            Assert.DoesNotContain("debug " + marker, log);
            Assert.DoesNotContain("info " + marker, log);
            Assert.Contains("Error, error " + marker + ": two lines, Tests.AppLibTests", log);

            // Level 0 turns logging off, so even an error line must not appear.
            QboPluginSettings.Load(Env.WriteSettings(folder, logLevel: 0));
            AppLogger.LogError("none " + marker);
            Assert.DoesNotContain("none " + marker, Env.AppLog(Env.InProcessHome));
        }

        [Fact]
        public void B9_app_config_reads_json_values()
        {
            string path = Path.Combine(Directory.CreateDirectory(folder).FullName, "QboPlugSettings.xml");
            // The file has an .xml name but holds JSON, and that is what LoadConfigurationAtPath
            // parses.
            File.WriteAllText(path, "{\"CefClearCache\": true, \"CefClearLog\": \"true\", \"CefLogLevel\": \"2\", \"ServerUrl\": \"http://localhost:3/\", \"FakeScanList\": [\"a.pdf\"]}");
            QboCotAppConfig config = QboCotAppConfig.LoadConfigurationAtPath(path);
            Assert.True(config.CefClearCache);
            // CefClearLog is given as the string "true" and must read as false, while CefLogLevel
            // as the string "2" maps to LogSeverity.Info.
            Assert.False(config.CefClearLog);
            Assert.False(config.CefIgnoreCertError);
            Assert.Equal(CefSharp.LogSeverity.Info, config.CefLogLevel);
            // LogLevel is not in this JSON, and 3 is expected as its value when absent.
            Assert.Equal(3, config.LogLevel);
            Assert.Equal("http://localhost:3/", config.ServerUrl);
            Assert.Equal(new object[] { "a.pdf" }, config.FakeScanList);

            File.WriteAllText(path, "{\"LogLevel\": 1}");
            Assert.Equal(1, QboCotAppConfig.LoadConfigurationAtPath(path).LogLevel);

            // An empty file throws InvalidOperationException, while a path that does not exist
            // gives null instead of throwing.
            File.WriteAllText(path, "");
            Assert.Throws<InvalidOperationException>(() => QboCotAppConfig.LoadConfigurationAtPath(path));
            Assert.Null(QboCotAppConfig.LoadConfigurationAtPath(path + ".missing"));
        }

        [Fact]
        public void B10_invoke_runs_on_the_controls_thread_and_never_for_a_disposed_or_unshown_control()
        {
            // This control never had its handle created, so the action must be dropped rather than
            // run.
            int runs = 0;
            new Control().InvokeOnUiThreadIfRequired(() => runs++);
            Assert.Equal(0, runs);

            using (var control = new Control())
            {
                control.CreateControl();
                Assert.True(control.IsHandleCreated);
                int uiThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
                // The worker's call must return while this thread is blocked in Wait, so the
                // action is expected to be queued for the control's thread and to run only when
                // DoEvents below pumps the message queue.
                Task.Run(() => control.InvokeOnUiThreadIfRequired(() => ranOn = Thread.CurrentThread.ManagedThreadId)).Wait();
                Assert.True(Env.WaitFor(() => { Application.DoEvents(); return ranOn != 0; }));
                Assert.Equal(uiThread, ranOn);

                // Called on the control's own thread, the action is expected to run at once,
                // before the call returns.
                control.InvokeOnUiThreadIfRequired(() => runs++);
                Assert.Equal(1, runs);
                control.Dispose();
                // After Dispose the action must be dropped; the using block then disposes the
                // control a second time, which a Control allows.
                control.InvokeOnUiThreadIfRequired(() => runs++);
                Assert.Equal(1, runs);
            }
        }
    }
}
