/*
 * Reads a configuration file that sits next to the entry assembly, parses its text as JSON, and
 * exposes the top-level values through typed read-only properties. The static constructor loads
 * the file once into Current, logging and rethrowing any failure. Current stays null when the file
 * is missing or its top-level value is not a JSON object. The typed getters read from one
 * concurrent dictionary, and GetInt writes parsed numbers back into it.
 */
using CefSharp;
using Telveren.Cot.Qbo.AppLib;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace Telveren.Cot.Qbo.AppLib
{
    /// <summary>
    /// Configuration class CaptureOnTouch - QBO
    /// </summary>
    public class QboCotAppConfig
    {

        /// <summary>
        /// Singleton instance.
        /// </summary>
        [XmlIgnore]
        public static QboCotAppConfig Current { get; }

        /// <summary>
        /// Maps top-level JSON names to the values JavaScriptSerializer produced, such as bool,
        /// int, string or object arrays.
        /// </summary>
        ConcurrentDictionary<string, object> m_dict;

        /// <summary>
        /// Qbo Plugin Settings Path
        /// </summary>
        /// Settings Path Storage
        [XmlIgnore]
        private static string m_configFilePath = "";

        /// <summary>
        /// Called to initialize staic constructor
        /// </summary>
        static QboCotAppConfig()
        {
            // Because the error is rethrown from a type initializer, this and every later use of
            // the type throws TypeInitializationException.
            try
            {
                // Sets Current to null, without an error, when the file does not exist or does not
                // hold a JSON object.
                Current = LoadConfigurationAtPath(ConfigurationFilePath);
            }
            catch (Exception ex)
            {
                AppLogger.LogError("Exception loading App configuration file = " + ex.Message + "  : " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Private Construtor
        /// </summary>
        private QboCotAppConfig(Dictionary<string, object> dict)
        {
            // Copies the parsed entries into a dictionary that allows concurrent reads and the
            // write-back done by GetInt.
            this.m_dict = new ConcurrentDictionary<string, object>(dict);
        }

        /// <summary>
        /// For obtaining the path to the plugin data folder
        /// </summary>
        public static string PluginDataFolder()
        {
            string strPluginDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Adds a trailing backslash only when it is missing, so the subfolder names that
            // follow are never joined with a doubled or absent separator.
            if (!strPluginDataFolder.EndsWith("\\"))
                strPluginDataFolder += "\\";
            strPluginDataFolder += "Northwind Imaging" + "\\" + "PluginForQBO" + "\\";
            return strPluginDataFolder;
        }

        // File name data storage
        [XmlIgnore]
        private const string ConfigurationFileName = "QboPlugSettings.xml";

        /// <summary>
        /// Gets the path to the configuration file
        /// </summary>
        public static string ConfigurationFilePath
        {
            get
            {
                // Computed once from the directory of the entry assembly and then cached, so later
                // calls return the same string.
                if (String.IsNullOrEmpty(m_configFilePath))
                {
                    var executingAssemblyPath = System.Reflection.Assembly.GetEntryAssembly().Location;
                    m_configFilePath = Path.GetDirectoryName(executingAssemblyPath) + "\\" + ConfigurationFileName;
                }

                return m_configFilePath;
            }
        }

        private bool GetBool(string fieldName)
        {
            object val;
            // True only when the key exists and holds a real boolean true; a missing key, or the
            // string "true", gives false.
            return m_dict.TryGetValue(fieldName, out val) && val is bool && (bool)val;
        }

        private int? GetInt(string fieldName)
        {
            object val;
            // Returns int values unchanged; a string value is parsed and stored back so later
            // reads skip the parse, for example "5" becomes 5.
            if (m_dict.TryGetValue(fieldName, out val) && !(val is int))
            {
                if (val is string)
                {
                    // A string that is not numeric makes int.Parse throw FormatException to the
                    // property caller.
                    val = int.Parse((string)val);
                    m_dict[fieldName] = val;
                }
                else
                {
                    // Any other value type, such as a bool or an array, is treated as absent.
                    val = null;
                }
            }
            // When the key is missing, val stays null, so the result is null.
            return val as int?;
        }

        private string GetString(string fieldName)
        {
            object val;
            // A value that is present but not a string also yields null.
            return m_dict.TryGetValue(fieldName, out val) ? val as string : null;
        }

        /// <summary>
        /// Given a path to a configuration file processes the file to obtain
        /// configuration settings that the app will use.
        /// </summary>
        public static QboCotAppConfig LoadConfigurationAtPath(string configPath)
        {
            QboCotAppConfig config = null;

            try
            {
                AppLogger.LogDebug("QboCotApp QboPluginSettings.xml path= " + m_configFilePath);

                // A missing file is not an error here; the method returns null.
                if (File.Exists(configPath))
                {

                    string jsonString = System.IO.File.ReadAllText(configPath);

                    if (String.IsNullOrEmpty(jsonString))
                        throw new InvalidOperationException("Configuration file is empty: " + configPath);


                    var serializer = new JavaScriptSerializer();
                    var result = serializer.DeserializeObject(jsonString);

                    // Only a top-level JSON object produces a config; an array or a scalar leaves
                    // config null.
                    if (result is Dictionary<string, object>)
                    {
                        config = new QboCotAppConfig(result as Dictionary<string, object>);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }

            return config;
        }

        public bool CefClearCache { get { return GetBool("CefClearCache"); } }

        public bool CefIgnoreCertError { get { return GetBool("CefIgnoreCertError"); } }

        public bool CefDebugConsole { get { return GetBool("CefDebugConsole"); } }

        public bool CefClearLog { get { return GetBool("CefClearLog"); } }

        /// <summary>
        /// The nullable result is cast directly, so a missing or non-numeric CefLogLevel entry
        /// throws InvalidOperationException when this property is read.
        /// </summary>
        public CefSharp.LogSeverity CefLogLevel { get { return (CefSharp.LogSeverity)GetInt("CefLogLevel"); } }

        /// <summary>
        /// Defaults to 3 when the key is absent; the setter changes only the in-memory dictionary
        /// and never writes the file.
        /// </summary>
        public int LogLevel { get { return GetInt("LogLevel") ?? 3; } set { m_dict["LogLevel"] = value; } }

        public string ServerUrl { get { return GetString("ServerUrl"); } }

        /// <summary>
        /// The indexer throws KeyNotFoundException when FakeScanList is absent; a value that is not
        /// enumerable returns null.
        /// </summary>
        public IEnumerable FakeScanList { get { return m_dict["FakeScanList"] as IEnumerable; } }

    }
}
