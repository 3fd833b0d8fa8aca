/*
 * Keeps the plugin's settings as a lazily created singleton that is stored as XML in the user's
 * roaming application-data folder. Every static accessor takes one shared lock and reaches the
 * instance through Settings, which calls Load(null) on first use. Load first builds defaults in
 * memory, then replaces them with the file's contents when a file exists, and then runs
 * VerifySettings. VerifySettings clamps the zoom and resets an out-of-range log level, pushing
 * that level to AppLogger. SetCefClearCache writes the settings back to disk through SaveCurrent,
 * and every other setter here changes memory only.
 */
using Telveren.Cot.Qbo.AppLib;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Telveren.Cot.Qbo.AppLib
{
    /// <summary>
    /// Gives the serialized document its root element name; XmlSerializer builds instances through
    /// the class's implicit public parameterless constructor.
    /// </summary>
    [XmlRoot("QboPluginSettings")]
    public class QboPluginSettings
    {
        /// <summary>
        /// Guards m_settings and every accessor. Monitor locks are reentrant, so nested calls such
        /// as GetLogLevel calling Settings do not deadlock.
        /// </summary>
        [XmlIgnore]
        private static object m_singletonLock = new object();

        // Singleton instance
        [XmlIgnore]
        private static QboPluginSettings m_settings = null;

        // File name data storage
        [XmlIgnore]
        private const string FileNameforSettingsData = "QboPluginSettings.xml";

        // Default Server URL
        [XmlIgnore]
        private const string DefaultServerUrl = ("https://scan.scanportal.example/scanfor/");

        // Default Log Level
        [XmlIgnore]
        private const int DefaultLogLevel = 1;

        // Default Zoom Level
        [XmlIgnore]
        private const int DefaultZoom = 80;

        // Zoom Minimum
        [XmlIgnore]
        private const int MinimumZoom = 60;

        // Zoom Maximum
        [XmlIgnore]
        private const int MaximumZoom = 100;

        // Clear browser cache on start up
        [XmlIgnore]
        private const bool DefaultCefClearCache = false;

        // Ignore certificate errors
        [XmlIgnore]
        private const bool DefaultCefIgnoreCertError = false;

        // Debug cef console. Or hide
        [XmlIgnore]
        private const bool DefaultCefDebugConsole = false;

        // Clear cef debug log on start up
        [XmlIgnore]
        private const bool DefaultCefClearLog = false;

        // Default CEF Debug Log Level
        [XmlIgnore]
        private const int DefaultCefLogLevel = ((int)CefSharp.LogSeverity.Error);

        // Default Fake Scan List List Empty
        [XmlIgnore]
        private static string[] DefaultFakeScanList = new string[] { };

        /// <summary>
        /// Loading happens under the lock, so concurrent first callers trigger only one load.
        /// Defaults are assigned before the file is read, so after a normal Load this getter
        /// returns at least the default settings.
        /// </summary>
        [XmlIgnore]
        public static QboPluginSettings Settings
        {
            get
            {
                lock (m_singletonLock)
                {
                    if (m_settings == null)
                    {
                        Load(null);
                    }
                    return m_settings;
                }
            }
        }

        /// <summary>
        /// An explicit static constructor, even an empty one, stops the type from being marked
        /// beforefieldinit, so static fields are set just before the type is first used.
        /// </summary>
        static QboPluginSettings()
        {
        }

        /// <summary>
        /// XmlAnyElement on an XmlComment member makes the serializer write this text as an XML
        /// comment in the saved file. The empty setter discards whatever is found in that position
        /// when the file is read back.
        /// </summary>
        [XmlAnyElement("QboPluginSettingsComment")]
        public System.Xml.XmlComment QboPluginSettingsComment
        {
            get
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // A throwaway XmlDocument is needed only as the factory for the comment node.
                return doc.CreateComment("\r\n" + "  LogLevel:\r\n" + "     0: (NONE, no logging)\r\n" + "     1: (ERROR, default value, errors only)\r\n" + "     2: (INFO, informational and errors)\r\n" + "     3: (DEBUG, debugging, informational and errors)\r\n" + "  ServerUrl:\r\n" + "     Default value for ServerUrl https://scan.scanportal.example/scanfor/\r\n" + "     URL to Scan for QuickBooks Online web server\r\n" + "  ");
            }
            set
            {
            }
        }

        /// Current Log Level
        [XmlElement("LogLevel")]
        public int LogLevel { get; set; }

        /// Current Server URL
        [XmlElement("ServerUrl")]
        public string ServerUrl { get; set; }

        /// Current Zoom Level
        [XmlElement("Zoom")]
        public int Zoom { get; set; }

        /// Clear cef on startup
        [XmlElement("CefClearCache")]
        public bool CefClearCache { get; set; }

        /// Ignore cert errors
        [XmlElement("CefIgnoreCertError")]
        public bool CefIgnoreCertError { get; set; }

        /// Debug console or hide
        [XmlElement("CefDebugConsole")]
        public bool CefDebugConsole { get; set; }

        /// Clear log on started
        [XmlElement("CefClearLog")]
        public bool CefClearLog { get; set; }

        /// Current CEF Log Level
        [XmlElement("CefLogLevel")]
        public int CefLogLevel { get; set; }

        /// Array of Fake Text Instruction (Demo Only)
        [XmlArray("FakeScanList")]
        [XmlArrayItem("item")]
        public string[] FakeScanList { get; set; }

        /// Settings Path
        [XmlIgnore]
        protected static string PluginSettingsPath
        {
            // Produces the data folder plus the fixed file name, ending in
            // PluginForQBO\QboPluginSettings.xml.
            get
            {
                lock (m_singletonLock)
                {
                    return PluginDataFolder() + FileNameforSettingsData;
                }
            }
        }

        /// Log Level Methods
        public static int GetLogLevel()
        {
            lock (m_singletonLock)
            {
                return Settings.LogLevel;
            }
        }
        /// <summary>
        /// Values outside the range None through Debug are reset to DefaultLogLevel (1) rather than
        /// clamped, so a value past Debug becomes 1, not Debug. The result also goes to AppLogger
        /// so the logger matches the stored value. Nothing is saved to disk.
        /// </summary>
        private static void SetLogLevel(int logLevel)
        {
            lock (m_singletonLock)
            {
                if (logLevel < (int)AppLogger.LogLevel.None)
                {
                    logLevel = DefaultLogLevel;
                }
                if (logLevel > (int)AppLogger.LogLevel.Debug)
                {
                    logLevel = DefaultLogLevel;
                }
                Settings.LogLevel = logLevel;
                AppLogger.SetLogLevel((AppLogger.LogLevel)logLevel);
            }
        }
        public static string GetLogLevelEnum()
        {
            lock (m_singletonLock)
            {
                // The name returned is the logger's own level, which matches the stored value
                // because VerifySettings syncs them on every Load.
                if (Enum.IsDefined(typeof(AppLogger.LogLevel), GetLogLevel()))
                {
                    return AppLogger.GetLogLevelEnum();
                }

                return "Invalid Log Level";
            }
        }

        /// Server URL Methods
        public static string GetServerUrl()
        {
            lock (m_singletonLock)
            {
                return Settings.ServerUrl;
            }
        }

        /// Zoom Methods
        public static int GetZoom()
        {
            lock (m_singletonLock)
            {
                return Settings.Zoom;
            }
        }
        /// <summary>
        /// Clamps to the range 60–100: 45 becomes 60, 120 becomes 100, and 80 stays 80. The result
        /// is held in memory only.
        /// </summary>
        private static void SetZoom(int zoom)
        {
            lock (m_singletonLock)
            {
                if (zoom < MinimumZoom)
                {
                    zoom = MinimumZoom;
                }
                if (zoom > MaximumZoom)
                {
                    zoom = MaximumZoom;
                }
                Settings.Zoom = zoom;
            }
        }

        /// Minimum Zoom
        public static int GetMinimumZoom
        {
            get
            {
                lock (m_singletonLock)
                {
                    return MinimumZoom;
                }
            }
        }

        /// Maximum Zoom
        public static int GetMaximumZoom
        {
            get
            {
                lock (m_singletonLock)
                {
                    return MaximumZoom;
                }
            }
        }

        /// Cef Clear Cache
        public static bool GetCefClearCache()
        {
            lock (m_singletonLock)
            {
                return Settings.CefClearCache;
            }
        }
        /// <summary>
        /// This is the only setter that persists. It saves the whole current instance, including
        /// any values VerifySettings adjusted.
        /// </summary>
        public static void SetCefClearCache(bool cefClearCache)
        {
            lock (m_singletonLock)
            {
                Settings.CefClearCache = cefClearCache;

                SaveCurrent();
            }
        }

        /// Cef Ignore Cert Error
        public static bool GetCefIgnoreCertError()
        {
            lock (m_singletonLock)
            {
                return Settings.CefIgnoreCertError;
            }
        }

        /// Cef Debug Console
        public static bool GetCefDebugConsole()
        {
            lock (m_singletonLock)
            {
                return Settings.CefDebugConsole;
            }
        }

        /// Cef Clear Log
        public static bool GetCefClearLog()
        {
            lock (m_singletonLock)
            {
                return Settings.CefClearLog;
            }
        }

        /// Cef Log Level
        public static int GetCefLogLevel()
        {
            lock (m_singletonLock)
            {
                return Settings.CefLogLevel;
            }
        }

        /// Fake Scan Array (Demo Only)
        public static string[] GetFakeScanList()
        {
            lock (m_singletonLock)
            {
                return Settings.FakeScanList;
            }
        }

        /// for obtaining the path to the plugin data folder
        public static string PluginDataFolder()
        {
            string strPluginDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!strPluginDataFolder.EndsWith("\\")) strPluginDataFolder += "\\";
            strPluginDataFolder += "Northwind Imaging" + "\\" + "PluginForQBO" + "\\";
            return strPluginDataFolder;
        }

        /// for creating the plugin data folder if it does not exist
        public static void CreateDataFolder()
        {
            string pluginDataFolder = PluginDataFolder();

            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(pluginDataFolder)) Directory.CreateDirectory(pluginDataFolder);
        }

        /// for obtaining the path to the capture database output folder
        public static string PluginDBFolder()
        {
            string strPluginDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!strPluginDataFolder.EndsWith("\\")) strPluginDataFolder += "\\";
            // Unlike PluginDataFolder, this path has no trailing backslash, so callers must add a
            // separator before appending a file name.
            strPluginDataFolder += "Northwind Imaging" + "\\" + "CaptureOnTouch" + "\\" + "COTDB40" + "\\" + "Output";
            return strPluginDataFolder;
        }

        /// Load settings file
        public static void Load(string pluginSettingsPath)
        {
            lock (m_singletonLock)
            {
                try
                {
                    bool forced = false;
                    // A null, empty or whitespace-only argument selects the default path. Any
                    // other path forces a reload even when settings are already loaded.
                    if (pluginSettingsPath == null || (pluginSettingsPath != null && pluginSettingsPath.Trim().Length == 0))
                    {
                        pluginSettingsPath = PluginSettingsPath;
                    }
                    else
                        forced = true;

                    // When settings already exist and no path is forced, the file is not read
                    // again and only verification runs.
                    if ((m_settings == null) || (forced))
                    {
                        // Defaults are built in memory only and nothing is written here;
                        // SaveCurrent creates the file later.
                        CreateNewSettingsFile();

                        // LoadFromFile returns null only when the file is absent, so the defaults
                        // survive; a file that fails to parse throws into the catch below and
                        // leaves the defaults in place.
                        m_settings = LoadFromFile(pluginSettingsPath) ?? m_settings;
                    }
                    // Runs on every Load. Here m_settings is already set, so the Settings calls
                    // inside it do not recurse back into Load.
                    VerifySettings();
                }
                catch (Exception e)
                {
                    // Exceptions are only logged at debug level and swallowed, so callers keep
                    // whatever settings were in place when the failure occurred.
                    AppLogger.LogDebug("Load: Exception = " + e.Message + " : " + e.StackTrace);
                }
            }
        }

        private static void VerifySettings()
        {
            // Reading each value and setting it back routes the stored numbers, including values
            // just read from the file, through the clamping and reset rules.
            int zoom = GetZoom();
            SetZoom(zoom);

            int logLevel = GetLogLevel();
            SetLogLevel(logLevel);
        }


        private static void CreateNewSettingsFile()
        {
            // The default FakeScanList is the shared static empty array, not a new copy.
            m_settings = new QboPluginSettings
            {
                LogLevel = DefaultLogLevel,
                ServerUrl = DefaultServerUrl,
                Zoom = DefaultZoom,
                CefClearCache = DefaultCefClearCache,
                CefIgnoreCertError = DefaultCefIgnoreCertError,
                CefDebugConsole = DefaultCefDebugConsole,
                CefClearLog = DefaultCefClearLog,
                CefLogLevel = DefaultCefLogLevel,
                FakeScanList = DefaultFakeScanList
            };
        }

        /// Load from file
        public static QboPluginSettings LoadFromFile(string filePath)
        {
            // Once the StreamReader owns the stream, the local is set to null so finally does not
            // dispose it a second time. If the reader's constructor throws, finally disposes the
            // stream instead.
            Stream stream = null;
            try
            {
                // A missing file falls through to return null, which Load treats as "keep the
                // defaults".
                if (File.Exists(filePath))
                {
                    XmlSerializer fileSerializer = new XmlSerializer(typeof(QboPluginSettings));

                    stream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        stream = null;
                        return (QboPluginSettings)fileSerializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception e)
            {
                AppLogger.LogError("{0}: {1}", typeof(QboPluginSettings), "Import", e.Message);
                // Rethrown after logging so that Load's catch receives it and the defaults stay in
                // place.
                throw;
            }
            finally
            {
                stream?.Dispose();
            }
            return null;
        }

        /// Save to file
        private void SerializeToPath(string path)
        {
            Stream stream = null;
            try
            {
                XmlSerializer fileSerializer = new XmlSerializer(typeof(QboPluginSettings));
                bool pathExists = File.Exists(path);
                // An existing file is truncated, so a shorter document leaves none of the old
                // content behind.
                stream = new FileStream(path, pathExists ? System.IO.FileMode.Truncate : System.IO.FileMode.Create);
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // The same ownership handoff as in LoadFromFile: the writer disposes the
                    // stream, and finally disposes it only if the writer was never created.
                    stream = null;
                    fileSerializer.Serialize(writer, this);
                }
            }
            catch (Exception e)
            {
                AppLogger.LogError("{0}: {1}", typeof(QboPluginSettings), "Export", e.Message);
                throw;
            }
            finally
            {
                stream?.Dispose();
            }
        }

        /// Save settings file
        private static void SaveCurrent()
        {
            lock (m_singletonLock)
            {
                // The folder must exist first because FileStream does not create missing
                // directories.
                CreateDataFolder();

                // Always writes to the default settings path, even when Load was last given a
                // different path.
                m_settings.SerializeToPath(PluginSettingsPath);
            }
        }
    }
}
