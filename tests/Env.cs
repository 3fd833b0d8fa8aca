using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// Test helpers: temporary data homes, settings files, logs, and the built programs run under Mono.
    public static class Env
    {
        public static readonly string ProgramFolder = typeof(Env).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProgramFolder").Value;

        /// The data home of the code that runs inside this test process.
        public static readonly string InProcessHome = NewHome();

        static Env()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", InProcessHome);
        }

        public static string NewHome()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qbotest-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public static string DataFolder(string home)
        {
            return Directory.CreateDirectory(Path.Combine(home, "Northwind Imaging", "PluginForQBO")).FullName;
        }

        /// Writes QboPluginSettings.xml into folder; fakeScans null leaves FakeScanList out.
        public static string WriteSettings(string folder, int logLevel = 3, int zoom = 80, string serverUrl = "http://localhost:1/",
            bool clearCache = false, bool clearLog = false, string[] fakeScans = null)
        {
            var root = new XElement("QboPluginSettings",
                new XElement("LogLevel", logLevel), new XElement("ServerUrl", serverUrl), new XElement("Zoom", zoom),
                new XElement("CefClearCache", clearCache ? "true" : "false"), new XElement("CefClearLog", clearLog ? "true" : "false"),
                new XElement("CefLogLevel", 4));
            if (fakeScans != null)
                root.Add(new XElement("FakeScanList", fakeScans.Select(f => new XElement("item", f))));
            string path = Path.Combine(Directory.CreateDirectory(folder).FullName, "QboPluginSettings.xml");
            root.Save(path);
            return path;
        }

        public static XElement ReadSettings(string folder)
        {
            return XDocument.Load(Path.Combine(folder, "QboPluginSettings.xml")).Root;
        }

        /// All log files in the home's log folder that match the pattern, read while still open.
        public static string Log(string home, string pattern)
        {
            string folder = Path.Combine(DataFolder(home), "log");
            if (!Directory.Exists(folder))
                return "";
            return string.Concat(Directory.GetFiles(folder, pattern).OrderBy(f => f).Select(f =>
            {
                using (var reader = new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return reader.ReadToEnd();
            }));
        }

        public static string AppLog(string home) { return Log(home, "*app.log"); }

        public static string PluginLog(string home) { return Log(home, "??????.log"); }

        /// Starts a built program under Mono as the README does, with home as its data home.
        public static Process Start(string home, string program, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramFolder, program) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_PATH"] = ProgramFolder;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            return Process.Start(info);
        }

        /// Runs the program to its end and returns its standard output.
        public static string Run(string home, string program, params string[] args)
        {
            using (Process process = Start(home, program, args))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), program + " did not end");
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        /// Waits up to 30 s for the condition.
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }
    }
}
