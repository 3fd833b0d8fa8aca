/*
 * Starts the scan-upload browser window. It first loads settings, taking them from args[0] when
 * that names the settings XML, which also switches on fake-scan mode, and checks them. It then
 * closes other copies of the same executable, configures and initializes CefSharp, and passes the
 * image paths to QboConnectHelper.Execute, which returns when the window closes. In normal mode
 * the image paths are the command-line arguments and those files are deleted afterwards. In
 * fake-scan mode the list comes from settings and the files are kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms;
using Telveren.Cot.Qbo.AppLib;

namespace Telveren.Cot.Qbo.App
{
    internal static class Program
    {
        /// <summary>
        /// Logs every setting at debug level, then fails only when ServerUrl is null or empty or,
        /// in fake-scan mode, when the fake list is null or empty. Only the second case also shows
        /// a dialog.
        /// </summary>
        private static bool VerifyConfigSettings(bool fakeScanEnabled)
        {
            AppLogger.LogDebug("************ QboPluginSettings *******************");
            AppLogger.LogDebug(string.Format("CefClearCache= {0}", QboPluginSettings.GetCefClearCache()));
            AppLogger.LogDebug(string.Format("CefIgnoreCertError= {0}", QboPluginSettings.GetCefIgnoreCertError()));
            AppLogger.LogDebug(string.Format("CefDebugConsole= {0}", QboPluginSettings.GetCefDebugConsole()));
            AppLogger.LogDebug(string.Format("CefClearLog= {0}", QboPluginSettings.GetCefClearLog()));
            AppLogger.LogDebug(string.Format("CefLogLevel= {0}", QboPluginSettings.GetCefLogLevel()));
            AppLogger.LogDebug(string.Format("LogLevel= {0}", QboPluginSettings.GetLogLevel()));
            AppLogger.LogDebug("ServerUrl= " + QboPluginSettings.GetServerUrl());
            AppLogger.LogDebug(string.Format("Zoom= {0}", QboPluginSettings.GetZoom()));
            if (string.IsNullOrEmpty(QboPluginSettings.GetServerUrl()))
            {
                AppLogger.LogError("VerifyConfigSetting: A Server URL is required to continue.");
                return false;
            }
            if (fakeScanEnabled)
            {
                string[] fakeScans = QboPluginSettings.GetFakeScanList();
                if (fakeScans == null || fakeScans.Length == 0)
                {
                    AppLogger.LogDebug("VerifyConfigSetting: A Fake Scan List is required to continue.");
                    MessageBox.Show("FakeScanList is empty","Configuration Error",MessageBoxButtons.OK);
                    return false;
                }
                AppLogger.LogDebug("FakeScanList= " + string.Join(", ", QboPluginSettings.GetFakeScanList()));
            }
            return true;
        }
        /// <summary>
        /// Returns false once any other processes are closed. It returns true only when an
        /// exception occurs, which makes Main exit. The current process is counted too: with three
        /// copies running the count is 3, it logs 2 previous instances, and closes the two whose Id
        /// differs.
        /// </summary>
        private static bool PreviousInstances()
        {
            try
            {                
                var assemblyPath = Assembly.GetEntryAssembly().Location;
                AppLogger.LogDebug("PreviousInstances: assemblyPath = " + assemblyPath);
                var assemblyProcess = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(assemblyPath));
                if (assemblyProcess.Count() > 1)
                {
                    AppLogger.LogError("PreviousInstances: At least one instance of the application is already running.");
                    AppLogger.LogDebug(string.Format("PreviousInstances: Total previous instances running = {0}.",assemblyProcess.Count() - 1));                   
                    int currentProcId = Process.GetCurrentProcess().Id;
                    for( int i = 0 ; i < assemblyProcess.Count(); i++ )
                    {
                        if( assemblyProcess[i].Id != currentProcId )
                        {
                            // The close request is sent first and Kill follows whether or not the
                            // window honoured it.
                            assemblyProcess[i].CloseMainWindow();
                            // It may have exited on the close request already.
                            try { assemblyProcess[i].Kill(); } catch (InvalidOperationException) { }
                            assemblyProcess[i].Dispose();
                        }
                    }
                    AppLogger.LogError("PreviousInstances: Previous instance(s) of the application has been closed.");
                }
                return false;
            }
            catch( Exception ex )
            {
                AppLogger.LogError("PreviousInstances: Exception = " + ex.Message + " : " + ex.StackTrace);
                return true;
            }
        }
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                bool fakeScanEnabled = false;
                string[] scannedImages = null;
                
                try
                {
                    // The test is a case-insensitive substring match, so
                    // "C:\cfg\QBOPLUGINSETTINGS.XML" qualifies. Any other first argument is
                    // treated as an image path and settings come from the default location.
                    fakeScanEnabled = args != null && args.Length >= 1 && args[0].ToLower().Contains("qbopluginsettings.xml");
                    if (fakeScanEnabled)
                    {
                        // An explicit path makes Load reload from that file even if settings were
                        // already cached.
                        QboPluginSettings.Load(args[0]);
                    }
                    else
                    {
                        QboPluginSettings.Load(null);
                    }

                    AppLogger.LogInformation("Main: Entering... ==================================================================");
                    // Load has already pushed the stored log level to AppLogger, so this and later
                    // messages follow the configured level.
                    if (!VerifyConfigSettings(fakeScanEnabled))
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // The empty catch keeps a failure inside logging itself from escaping Main.
                    try { AppLogger.LogError("Main: Exception = " + ex.Message + " : " + ex.StackTrace);} catch{};
                    return;
                }
                

                // In fake-scan mode args holds at least the settings path, so this passes. Because
                // of short-circuiting, PreviousInstances runs only when arguments exist.
                if (args == null || args.Length == 0 || PreviousInstances())
                {
                    AppLogger.LogError("Main: Arguments missing or a previous instance is running. Exiting.");
                    return;
                }
                try
                {
                    AppLogger.LogDebug("Main: assemblyPath " + Assembly.GetEntryAssembly().Location);
                    string cefSharpLogFile = QboCotAppConfig.PluginDataFolder() + @"log\cef.log";
                    AppLogger.LogDebug("Main: cefSharp log path = " + cefSharpLogFile);
                    if (File.Exists(cefSharpLogFile))
                    {
                        try
                        {
                            FileInfo logFileInfo = new FileInfo(cefSharpLogFile);
                            // 2097152 bytes is 2 MiB. The CEF log is removed when CefClearLog is
                            // set or the file has grown past that size, and the empty catch lets
                            // startup continue if the file cannot be deleted.
                            if (QboPluginSettings.GetCefClearLog() || logFileInfo.Length > 2097152)
                            {
                                logFileInfo.Delete();
                            }
                        }
                        catch { }
                    }
                    for (int i = 0; i < args.Count(); i++)
                    {
                        AppLogger.LogDebug(string.Format("Main: args[{0}] = {1}",i,args[i]));
                    }

                    if (fakeScanEnabled)
                    {
                        AppLogger.LogInformation("Main: case of fake scan test");
                        scannedImages = QboPluginSettings.GetFakeScanList();
                    }
                    else
                    {
                        AppLogger.LogInformation("Main: case of COT scan");
                        // Each argument is copied as an image path, so the finally block below
                        // deletes exactly these files.
                        scannedImages = new string[args.Length];
                        for (int i = 0; i < args.Length; i++)
                        {
                            AppLogger.LogInformation(args[i]);
                            AppLogger.LogInformation("Main: FileDir = " + Path.GetDirectoryName(args[i]));
                            AppLogger.LogInformation("Main: FileName = " + Path.GetFileName(args[i]));
                            scannedImages[i] = args[i];
                        }
                    }                    

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    AppLogger.LogDebug("Main: Cef settings");

                    var cefSettings = new CefSettings();
                    // PluginDataFolder ends with a backslash, so this yields a "cef-cachedir"
                    // subfolder with its own trailing separator.
                    string cacheDir = QboPluginSettings.PluginDataFolder() + @"cef-cachedir\";
                    AppLogger.LogDebug("Main: cacheDir " + cacheDir);
                    if (QboPluginSettings.GetCefClearCache())
                    {
                        AppLogger.LogDebug("Main: Cleanup of cefSharp cache directory");
                        // Setting the flag persists it immediately, so the cache is cleared on one
                        // start only. The flag is reset before the delete, so a failed delete does
                        // not repeat on the next start.
                        QboPluginSettings.SetCefClearCache(false);
                        if (Directory.Exists(cacheDir))
                        {
                            Directory.Delete(cacheDir, true);
                        }
                    }
                    AppLogger.LogDebug(string.Format("Main: Cef ignore certificate errors = {0}", QboPluginSettings.GetCefIgnoreCertError()));
                    cefSettings.IgnoreCertificateErrors = QboPluginSettings.GetCefIgnoreCertError();
                    if (cefSettings.IgnoreCertificateErrors)
                    {
                        // Besides the CefSettings flag, the matching Chromium command-line switch
                        // is passed when certificate errors are to be ignored.
                        cefSettings.CefCommandLineArgs.Add("ignore-certificate-errors", string.Empty);
                    }
                    if (fakeScanEnabled)
                    {
                        // Fake-scan runs keep no cookies or preferences and set no CachePath, so
                        // they leave the shared cache folder alone.
                        cefSettings.PersistSessionCookies = false;
                        cefSettings.PersistUserPreferences = false;
                    }
                    else
                    {
                        cefSettings.PersistSessionCookies = true;
                        cefSettings.PersistUserPreferences = true;
                        cefSettings.CachePath = cacheDir;
                    }  
                    cefSettings.WindowlessRenderingEnabled = true;                      
                    cefSettings.LogFile = cefSharpLogFile;
                    // The cast assumes the stored integer matches a CefSharp LogSeverity value.
                    // The settings default is LogSeverity.Error.
                    cefSettings.LogSeverity = (LogSeverity)QboPluginSettings.GetCefLogLevel();

                    // Every CefSettings value must be set before this call, since Initialize reads
                    // them once.
                    Cef.Initialize(cefSettings);
                    AppLogger.LogInformation("Main: CefSharp initialized : version = " + Cef.ChromiumVersion);
                   
                    QboConnectHelper helper = new QboConnectHelper();
                    AppLogger.LogDebug("Main: Calling QboConnectHelper.Execute....");
                    // Blocks until the window closes, because Execute runs the form's message
                    // loop.
                    helper.Execute(scannedImages);

                    AppLogger.LogInformation("Main: browser window closed. Main Program exits.");
                }
                catch (Exception ex)
                {
                    AppLogger.LogError("Main: Exception = " + ex.Message + " : " + ex.StackTrace);
                }
                finally
                {
                    //clean up scanned images
                    if (!fakeScanEnabled && scannedImages != null)
                    {
                        // Each file is tried separately and failures are ignored, so one locked
                        // file does not stop the rest from being deleted.
                        for (int i = 0; i < (scannedImages.Length); i++)
                        {
                            if (File.Exists(scannedImages[i]))
                            {
                                try
                                {
                                    File.Delete(scannedImages[i]);
                                }
                                catch { }
                            }
                        }
                        AppLogger.LogInformation("Main: scanned files deleted.");
                    }
                    AppLogger.LogInformation("Main: calling Cef.Shutdown()...");                    
                    Cef.Shutdown();
                    AppLogger.LogInformation("Main: closing logger file and exiting...");
                    AppLogger.Close();
                    // The exit code is 0 on every path, success or failure.
                    Environment.ExitCode = 0;
                }
            }
            catch (Exception ex)
            {
                // Catches what escapes the inner handlers, such as errors thrown during the
                // cleanup above. It writes to the console because the logger may already be
                // closed.
                Console.Out.WriteLine("Exception = " + ex.Message + " : " + ex.StackTrace);
                Environment.ExitCode = 0;
            }
            finally
            {
                // This also runs after the early returns above, including those before
                // Cef.Initialize, so Shutdown can be reached on paths where Initialize never ran.
                Cef.Shutdown();
                Environment.ExitCode = 0;
            }
        }
    }
}
