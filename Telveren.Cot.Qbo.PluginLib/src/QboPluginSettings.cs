/*
 * Keeps the plug-in's settings as one shared instance that is read from and written to an XML file
 * under the user's roaming application data folder. On first access, Settings calls Load, which
 * builds defaults, writes them to disk when no file exists, and then reads the file back.
 * VerifySettings then pushes Zoom and LogLevel through their setters to clamp them. Static getters
 * and setters wrap the shared instance under one lock. Import and Export move the same XML file
 * between this folder and a caller's folder, and SaveCurrent writes the cached instance back.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Telveren.Cot.Qbo.PluginLib
{
    /// <summary>
    /// CaptureOnTouch plug-in for QuickBooks Online (QBO).
    /// </summary>
    [XmlRoot("QboPluginSettings")]
    public class QboPluginSettings
    {
        /// <summary>
        /// Guards the single shared instance; every static accessor takes it.
        /// </summary>
        [XmlIgnore]
        private static object m_singletonLock = new object();

        /// <summary>
        /// The single shared instance, loaded on first use.
        /// </summary>
        [XmlIgnore]
        private static QboPluginSettings m_settings;

        /// <summary>
        /// The same file name is used for the working settings file and for the file that Import
        /// and Export look for.
        /// </summary>
        [XmlIgnore]
        private const string FileNameforSettingsData = "QboPluginSettings.xml";

        [XmlIgnore]
        private const string DefaultServerUrl = "https://scan.vendor.example/scanfor/";

        /// <summary>
        /// Also serves as the replacement value when SetLogLevel gets a level outside the Logger
        /// range.
        /// </summary>
        [XmlIgnore]
        private const int DefaultLogLevel = 1;

        /// <summary>
        /// The default of 80 lies inside the 60 to 100 range that SetZoom enforces.
        /// </summary>
        [XmlIgnore]
        private const int DefaultZoom = 80;

        [XmlIgnore]
        private const int MinimumZoom = 60;

        [XmlIgnore]
        private const int MaximumZoom = 100;

        [XmlIgnore]
        private const bool DefaultCefClearCache = false;

        [XmlIgnore]
        private const bool DefaultCefIgnoreCertError = false;

        [XmlIgnore]
        private const bool DefaultCefDebugConsole = false;

        [XmlIgnore]
        private const bool DefaultCefClearLog = false;

        /// <summary>
        /// Unlike LogLevel, CefLogLevel is stored as given, with no range check on load or set.
        /// </summary>
        [XmlIgnore]
        private const int DefaultCefLogLevel = 4;

        /// <summary>
        /// One shared empty array is assigned to every default instance, so its length is always 0.
        /// </summary>
        [XmlIgnore]
        private static string[] DefaultFakeScanList = Array.Empty<string>();

        /// <summary>
        /// Creates the instance lazily under the lock. Load catches its own exceptions, so a failed
        /// read leaves whatever defaults Load had already placed in m_settings instead of throwing
        /// here.
        /// </summary>
        [XmlIgnore]
        public static QboPluginSettings Settings
        {
            get
            {
                lock (m_singletonLock)
                {
                    if (null == m_settings)
                    {
                        Load();
                    }

                    return m_settings;
                }
            }
        }

        /// <summary>
        /// XmlSerializer writes the comment from this getter into every saved file. The setter
        /// discards the comment read back, so editing that comment in the file changes nothing.
        /// </summary>
        [XmlAnyElement("QboPluginSettingsComment")]
        public XmlComment QboPluginSettingsComment
        {
            get
            {
                return new XmlDocument().CreateComment(@"
  LogLevel:
     0: (NONE, no logging)
     1: (ERROR, default value, errors only)
     2: (INFO, informational and errors)
     3: (DEBUG, debugging, informational and errors)
  ServerUrl:
     Default value for ServerUrl https://scan.vendor.example/scanfor/
     URL to Scan for QuickBooks Online web server
  ");
            }

            set
            {
                // intentionally left blank to ignore users
            }
        }

        /// <summary>
        /// The public setter does not range-check. Out-of-range values are corrected by
        /// VerifySettings during Load or by SetLogLevel.
        /// </summary>
        [XmlElement("LogLevel")]
        public int LogLevel { get; set; }

        [XmlElement("ServerUrl")]
        public string ServerUrl { get; set; }

        [XmlElement("Zoom")]
        public int Zoom { get; set; }

        [XmlElement("CefClearCache")]
        public bool CefClearCache { get; set; }

        [XmlElement("CefIgnoreCertError")]
        public bool CefIgnoreCertError { get; set; }

        [XmlElement("CefDebugConsole")]
        public bool CefDebugConsole { get; set; }

        [XmlElement("CefClearLog")]
        public bool CefClearLog { get; set; }

        [XmlElement("CefLogLevel")]
        public int CefLogLevel { get; set; }

        /// <summary>
        /// Serialized as a FakeScanList element with one "item" child per string.
        /// </summary>
        [XmlArray("FakeScanList")]
        [XmlArrayItem("item")]
        public string[] FakeScanList { get; set; }

        /// <summary>
        /// Built from PluginDataFolder() plus the file name, for example "...\\Northwind
        /// Imaging\\PluginForQBO\\QboPluginSettings.xml".
        /// </summary>
        [XmlIgnore]
        protected static string PluginSettingsPath
        {
            // Recomputed on each access from the current ApplicationData path.
            get
            {
                lock (m_singletonLock)
                {
                    // The settings path is defined as a Windows shell special folder
                    return PluginDataFolder() + FileNameforSettingsData;
                }
            }
        }

        public static int GetLogLevel()
        {
            // A C# lock is re-entrant on the same thread, so taking it again inside Settings or
            // nested accessors does not deadlock.
            lock (m_singletonLock)
            {
                return Settings.LogLevel;
            }
        }

        /// <summary>
        /// Out-of-range values are reset rather than clamped. A level below None or above Debug
        /// becomes DefaultLogLevel (1), so a too-high value ends up at 1, not Debug.
        /// </summary>
        public static void SetLogLevel(int logLevel)
        {
            lock (m_singletonLock)
            {
                if (logLevel < (int)Logger.LogLevel.None)
                {
                    logLevel = DefaultLogLevel;
                }

                if (logLevel > (int)Logger.LogLevel.Debug)
                {
                    logLevel = DefaultLogLevel;
                }

                // Only the in-memory value changes. The file is written only when SaveCurrent
                // runs.
                Settings.LogLevel = logLevel;

                // if the log level is changed, change the log level in Logger
                Logger.SetLogLevel((Logger.LogLevel)logLevel);
            }
        }

        public static string GetLogLevelEnum()
        {
            lock (m_singletonLock)
            {
                // Checks the stored value against the Logger enum before naming it.
                if (!Enum.IsDefined(typeof(Logger.LogLevel), GetLogLevel()))
                {
                    return "Invalid Log Level";
                }

                // Logger.LogLevels maps each defined level to its display text. The IsDefined
                // check above keeps this lookup to defined keys.
                return Logger.LogLevels[(Logger.LogLevel)GetLogLevel()];
            }
        }

        public static string GetServerUrl()
        {
            lock (m_singletonLock)
            {
                return Settings.ServerUrl;
            }
        }

        public static void SetServerUrl(string serverUrl)
        {
            lock (m_singletonLock)
            {
                Settings.ServerUrl = serverUrl;
            }
        }

        public static int GetZoom()
        {
            lock (m_singletonLock)
            {
                return Settings.Zoom;
            }
        }

        /// <summary>
        /// Clamps to the range 60 to 100. For example, 45 becomes 60, 120 becomes 100, and 80 is
        /// stored as is. Nothing is saved to disk.
        /// </summary>
        public static void SetZoom(int zoom)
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

        /// <summary>
        /// Exposes the bounds that SetZoom clamps to.
        /// </summary>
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

        /// <summary>
        /// Unlike the other getters, this one rereads the file on every call and copies only
        /// CefClearCache into the cached instance. An outside edit of that flag is therefore seen
        /// without a reload, while the other cached fields stay as they are and nothing is saved.
        /// </summary>
        public static bool GetCefClearCache()
        {
            lock (m_singletonLock)
            {
                // The latest data is read from the XML file for this variable.
                // and manages the object that is cached in this class
                QboPluginSettings savedSettings;
                try
                {
                    savedSettings = LoadFromFile(PluginSettingsPath);
                }
                catch (Exception)
                {
                    // A file that fails to parse, already logged, leaves the value in memory.
                    savedSettings = Settings;
                }
                bool latestCefClearCache = savedSettings.CefClearCache;
                QboPluginSettings.SetCefClearCache(latestCefClearCache);
                return QboPluginSettings.Settings.CefClearCache;
            }
        }

        public static void SetCefClearCache(bool cefClearCache)
        {
            lock (m_singletonLock)
            {
                Settings.CefClearCache = cefClearCache;
            }
        }

        public static bool GetCefIgnoreCertError()
        {
            lock (m_singletonLock)
            {
                return Settings.CefIgnoreCertError;
            }
        }

        public static void SetCefIgnoreCertError(bool cefIgnoreCertError)
        {
            lock (m_singletonLock)
            {
                Settings.CefIgnoreCertError = cefIgnoreCertError;
            }
        }

        public static bool GetCefDebugConsole()
        {
            lock (m_singletonLock)
            {
                return Settings.CefDebugConsole;
            }
        }

        public static void SetCefDebugConsole(bool cefDebugConsole)
        {
            lock (m_singletonLock)
            {
                Settings.CefDebugConsole = cefDebugConsole;
            }
        }

        public static bool GetCefClearLog()
        {
            lock (m_singletonLock)
            {
                return Settings.CefClearLog;
            }
        }

        public static void SetCefClearLog(bool cefClearLog)
        {
            lock (m_singletonLock)
            {
                Settings.CefClearLog = cefClearLog;
            }
        }

        public static int GetCefLogLevel()
        {
            lock (m_singletonLock)
            {
                return Settings.CefLogLevel;
            }
        }

        public static void SetCefLogLevel(int cefLogLevel)
        {
            lock (m_singletonLock)
            {
                Settings.CefLogLevel = cefLogLevel;
            }
        }

        public static string[] GetFakeScanList()
        {
            lock (m_singletonLock)
            {
                return Settings.FakeScanList;
            }
        }

        public static void SetFakeScanList(string[] fakeScanList)
        {
            lock (m_singletonLock)
            {
                Settings.FakeScanList = fakeScanList;
            }
        }

        /// <summary>
        /// A trailing backslash is added before appending, so the result always ends with a
        /// separator and PluginSettingsPath can append the file name directly. For example,
        /// "...\\AppData\\Roaming" becomes "...\\AppData\\Roaming\\" followed by the vendor and
        /// PluginForQBO subfolders.
        /// </summary>
        public static string PluginDataFolder()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!appDataFolder.EndsWith("\\"))
            {
                appDataFolder += "\\";
            }

            // path to the plug-in working directory
            appDataFolder += "Northwind Imaging\\PluginForQBO\\";
            return appDataFolder;
        }

        /// <summary>
        /// SaveCurrent calls this before writing, so the first save works when the folder does not
        /// yet exist.
        /// </summary>
        public static void CreateDataFolder()
        {
            string appDataFolder = PluginDataFolder();
            if (!Directory.Exists(appDataFolder))
            {
                Directory.CreateDirectory(appDataFolder);
            }
        }

        /// <summary>
        /// Unlike PluginDataFolder, the returned path has no trailing backslash, so callers must
        /// add one before appending a name.
        /// </summary>
        public static string PluginDBFolder()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!appDataFolder.EndsWith("\\"))
            {
                appDataFolder += "\\";
            }

            appDataFolder += "Northwind Imaging\\CaptureOnTouch\\COTDB40\\Output";
            return appDataFolder;
        }

        /// <summary>
        /// A null or blank path uses the default location. Any other path forces a reload even when
        /// settings are already cached. Exceptions are only logged at debug level, so a file that
        /// fails to parse leaves the defaults in m_settings.
        /// </summary>
        private static void Load(string pluginSettingsPath = null)
        {
            lock (m_singletonLock)
            {
                try
                {
                    // Load Settings form file
                    bool isOverwritingPath = false;

                    // A path made only of spaces, such as "   ", trims to length 0 and is treated
                    // like null, so the default path is used.
                    if (null == pluginSettingsPath || (null != pluginSettingsPath && 0 >= pluginSettingsPath.Trim().Length))
                    {
                        pluginSettingsPath = PluginSettingsPath;
                    }
                    else
                    {
                        isOverwritingPath = true;
                    }

                    // Without an explicit path, an already cached instance is kept and only
                    // re-verified.
                    if (m_settings == null || isOverwritingPath)
                    {
                        // exists file
                        if (File.Exists(pluginSettingsPath))
                        {
                            // Defaults in memory only, so they stay if the file fails to parse,
                            // and the file itself is left as it is.
                            CreateNewSettingsFile(false);
                        }
                        else
                        {
                            // Writes defaults to disk first, so the LoadFromFile call below reads
                            // back a file that now exists.
                            CreateNewSettingsFile();
                        }

                        // Replaces the cached object with what was read. LoadFromFile returns null
                        // when the file is absent, and a file that fails to parse throws into the
                        // catch below, leaving the defaults.
                        m_settings = LoadFromFile(pluginSettingsPath);
                    }

                    // Runs on every Load, including when no reload happened. This clamps the
                    // values and also applies the loaded log level to Logger.
                    VerifySettings();
                }
                catch (Exception exception)
                {
                    Logger.LogDebug($"Load: Exception = {exception.Message} : {exception.StackTrace}");
                }
            }
        }

        /// <summary>
        /// Each value is sent back through its setter so that values edited by hand in the file are
        /// corrected in memory. For example, a stored Zoom of 150 becomes 100 and a LogLevel of 9
        /// becomes 1. The corrected values are not written back to the file here.
        /// </summary>
        private static void VerifySettings()
        {
            // read zoom check in Get and Set Methods.
            // but force bring the minimum value or maximum value.
            SetZoom(GetZoom());

            SetLogLevel(GetLogLevel());
        }

        /// <summary>
        /// Replaces m_settings with a new all-defaults instance. With saveFile set, SaveCurrent
        /// writes it, creating the folder if needed.
        /// </summary>
        private static void CreateNewSettingsFile(bool saveFile = true)
        {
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

            if (saveFile)
            {
                SaveCurrent();
            }
        }

        /// <summary>
        /// Returns null when the file does not exist and the deserialized instance otherwise. Read
        /// or parse errors are logged and then rethrown. FileShare.Read lets other readers open the
        /// file at the same time.
        /// </summary>
        public static QboPluginSettings LoadFromFile(string filePath)
        {
            Stream stream = null;

            try
            {
                if (File.Exists(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(QboPluginSettings));

                    stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // Once the reader owns the stream, the local is cleared so that finally
                        // does not dispose it a second time. If the StreamReader constructor
                        // throws, the stream is still set and finally closes it.
                        stream = null;
                        return (QboPluginSettings)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("{0}: {1}", typeof(QboPluginSettings), "Import", exception.Message);
                throw;
            }
            finally
            {
                if (null != stream)
                {
                    stream.Dispose();
                }
            }

            // Reached only when the file is absent. Callers decide whether null means an error
            // (Import) or a fallback to the cached instance (Export).
            return null;
        }

        /// <summary>
        /// An existing file is truncated, so leftover bytes from a longer earlier file cannot
        /// remain after the new XML. The writer owns the stream using the same hand-off as
        /// LoadFromFile.
        /// </summary>
        public void SerializeToPath(string path)
        {
            Stream stream = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(QboPluginSettings));
                bool pathExists = File.Exists(path);
                FileMode mode = pathExists ? FileMode.Truncate : FileMode.Create;

                stream = new FileStream(path, mode);
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    stream = null;
                    serializer.Serialize(writer, this);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("{0}: {1}", typeof(QboPluginSettings), "Export", exception.Message);
                throw;
            }
            finally
            {
                if (null != stream)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the cached instance as it is, without going through Settings, so m_settings must
        /// already be set. CreateNewSettingsFile and OverrideSettingsAndSave both set it before
        /// calling this.
        /// </summary>
        public static void SaveCurrent()
        {
            lock (m_singletonLock)
            {
                CreateDataFolder();
                m_settings.SerializeToPath(QboPluginSettings.PluginSettingsPath);
            }
        }

        /// <summary>
        /// The new instance becomes the shared one and is saved right away. It is not passed
        /// through VerifySettings here, so its Zoom and LogLevel are used unclamped until the next
        /// Load.
        /// </summary>
        private static void OverrideSettingsAndSave(QboPluginSettings settings)
        {
            lock (m_singletonLock)
            {
                m_settings = settings;
                SaveCurrent();
            }
        }

        public static void Import(string importFolderPath)
        {
            lock (m_singletonLock)
            {
                try
                {
                    // Expects a folder path. The fixed file name is added with a single backslash
                    // separator. If the file is missing, this throws and the settings are kept.
                    QboPluginSettings settings = LoadFromFile(importFolderPath + (importFolderPath.EndsWith("\\") ? "" : "\\") + FileNameforSettingsData)
                        ?? throw new FileNotFoundException(FileNameforSettingsData + " not found in " + importFolderPath);
                    OverrideSettingsAndSave(settings);
                }
                catch (Exception exception)
                {
                    // A parse failure has already been logged once inside LoadFromFile and is
                    // logged again here before being rethrown.
                    Logger.LogError("{0}: {1}", typeof(QboPluginSettings), "Import", exception.Message);
                    throw;
                }
            }
        }

        public static void Export(string exportFolderPath)
        {
            try
            {
                // Exports the saved file, not the in-memory values, so changes that were never
                // saved are not included. This runs outside the lock. With no file yet, Settings
                // writes it with the defaults and those are exported.
                QboPluginSettings settings = LoadFromFile(PluginSettingsPath) ?? Settings;
                // Both "D:\\backup" and "D:\\backup\\" produce
                // "D:\\backup\\QboPluginSettings.xml". Any existing file at that path is
                // overwritten by SerializeToPath.
                string exportFilePath = exportFolderPath + (exportFolderPath.EndsWith("\\") ? "" : "\\") + FileNameforSettingsData;
                settings.SerializeToPath(exportFilePath);
            }
            catch (Exception exception)
            {
                Logger.LogError("{0}: {1}", typeof(QboPluginSettings), "Export", exception.Message);
                throw;
            }
        }
    }
}
