/*
 * Keeps one shared logger, built by the static constructor, that writes timestamped, levelled
 * lines to a dated .log file in the plugin data folder. The private constructor creates the folder
 * or picks which file to use, clears the folder when it is too large, and then opens the file for
 * appending. The static LogError, LogInformation and LogDebug methods lock the shared instance and
 * route to WriteMessage. WriteMessage filters by the level from QboPluginSettings, formats the
 * line, and writes it to both the file and the console. Close or Dispose flush and close the file.
 */
using System;     
using System.Collections.Generic; 
using System.Linq;
using System.Globalization; 
using System.IO;
using System.Threading;

namespace Telveren.Cot.Qbo.PluginLib
{
    public class Logger : IDisposable
    {
        /// <summary>
        /// Numeric order matters: None=0, Error=1, Information=2, Debug=3, and WriteMessage lets a
        /// message through when its value is at or below the configured value.
        /// </summary>
        public enum LogLevel
        {
            None,
            Error,
            Information,
            Debug
        }

        /// <summary>
        /// Set once by the static constructor; it is both the logger every static method uses and
        /// the object they lock on.
        /// </summary>
        private static Logger m_logger;
        /// <summary>
        /// Starts at Error and is changed only by SetLogLevel; the filter in WriteMessage reads
        /// QboPluginSettings.GetLogLevel, not this field.
        /// </summary>
        private int m_level = (int)LogLevel.Error;
        private StreamWriter m_logFile;

        /// <summary>
        /// Labels written in the second column of each log line and returned by GetLogLevelEnum.
        /// </summary>
        public static Dictionary<LogLevel, string> LogLevels = new Dictionary<LogLevel, string>()
        {
            { LogLevel.None, "None" },
            { LogLevel.Error, "Error" },
            { LogLevel.Information, "Info" },
            { LogLevel.Debug, "Debug" }
        };

        public static void SetLogLevel(LogLevel level)
        {
            lock (m_logger)
            {
                m_logger.m_level = (int)level;
            }
        }

        public static int GetLogLevel()
        {
            lock (m_logger)
            {
                return m_logger.m_level;
            }
        }

        public static string GetLogLevelEnum()
        {
            lock (m_logger)
            {
                // GetLogLevel locks m_logger again on the same thread, which Monitor allows
                // because its locks are reentrant.
                return LogLevels[(LogLevel)GetLogLevel()];
            }
        }

        /// <summary>
        /// Runs before any static member is used, so m_logger is never null when the static methods
        /// lock it.
        /// </summary>
        static Logger()
        {
            m_logger = new Logger();
        }

        private string LogFileFolder
        {
            get { return QboPluginSettings.PluginDataFolder() + "log\\"; }
        }

        private const string LogFileNameFormat = "{0}{1}.log";
        private const string LogFileNameDateFormat = "yyMMdd";

        private Logger() 
        {
            DateTime dtFileTimestamp = DateTime.Now;
            string strFilespec;
            // If log dir does not yet exist, create it
            if (!Directory.Exists(LogFileFolder))
            {
                Directory.CreateDirectory(LogFileFolder);
            }
            else
            {
                // When the log directory exists, find the most recent date stamp among the existing log files,
                // and where it is no more than a day old use it for this log file, so that
                // a new log file is not created if the last log file was created less than a day ago.
                DateTime? dtMostRecentLogFileTimestamp = null;
                // Only names that parse exactly as yyMMdd are considered; other .log names are
                // skipped, and each parsed date is midnight of that day.
                foreach (string strLogFileName in Directory.EnumerateFiles(LogFileFolder, "*.log", SearchOption.TopDirectoryOnly))
                {
                    // Parse the log filename yymmdd-without extension
                    DateTime dtThis;
                    if(DateTime.TryParseExact(Path.GetFileNameWithoutExtension(strLogFileName), LogFileNameDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtThis))
                    {
                        if (dtMostRecentLogFileTimestamp == null)
                        {
                            dtMostRecentLogFileTimestamp = dtThis;
                        }
                        else if (DateTime.Compare(dtThis, dtMostRecentLogFileTimestamp.Value) > 0)
                        {
                            dtMostRecentLogFileTimestamp = dtThis;
                        }
                    }
                }
                // Only reuse the timestamp of the last log file if it is no more than a day old
                if (dtMostRecentLogFileTimestamp != null && (dtFileTimestamp - dtMostRecentLogFileTimestamp.Value) <= TimeSpan.FromDays(1))
                {
                    // Because the stored dates are midnight, at 10:00 today's file (10 hours old)
                    // is reused, while the previous day's file (34 hours old) is not, so a new
                    // file is named for today.
                    dtFileTimestamp = dtMostRecentLogFileTimestamp.Value;
                }
            }
            // This runs before the file is opened, so a clear-out can delete today's file, which
            // Append then recreates empty.
            ClearLogFilesIfFull();

            // Compile new log filename for today
            strFilespec = String.Format(LogFileNameFormat, LogFileFolder, String.Format("{0:" + LogFileNameDateFormat + "}", dtFileTimestamp));
            // Open log file for appending
            try
            {
                // Append creates the file if it is missing and writes at its end; FileShare.Read
                // lets other processes read it meanwhile. If this throws, m_logFile stays null and
                // later writes fail into WriteMessage's catch.
                FileStream fs = File.Open(strFilespec, FileMode.Append, FileAccess.Write, FileShare.Read);
                m_logFile = new StreamWriter(fs);
            }
            catch (Exception ex)
            {
                // Tell user log file open failed
                Console.WriteLine("Logger failed to open log file, Exception = " + ex.Message + " : " + ex.StackTrace);
            }
        }

        private void ClearLogFilesIfFull()
        {
            // Remove all log files if current log folder size is > 20 MB
            long totalLogFileBytes = 0;
            DirectoryInfo ldi = new DirectoryInfo(LogFileFolder);
            if(ldi != null && ldi.Exists)
            {
                foreach (FileInfo lfi in ldi.GetFiles("*.log", SearchOption.TopDirectoryOnly))
                {
                    Interlocked.Add(ref totalLogFileBytes, lfi.Length);
                }
            }
            // The limit is 20,971,520 bytes, and it must be exceeded, not just reached.
            if( totalLogFileBytes > (20 * 1024 * 1024))
            {
                // Size exceeded - clear all log files
                foreach (FileInfo lfi in ldi.GetFiles("*.log", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        // A file that cannot be deleted is left in place and the rest are still
                        // tried.
                        lfi.Delete();
                    }
                    catch { }
                }
            }
        }

        private const string MessageFormat3 = "{0:yyyy-MM-dd HH:mm:ss}, {1}, {2}";
        private const string MessageFormat4 = "{0:yyyy-MM-dd HH:mm:ss}, {1}, {2}, {3}";

        protected void WriteMessage(LogLevel level, string message, Type loggingType = null, object[] fmtParams = null)
        {
            try
            {
                // Only "\r\n" pairs become spaces, so each entry stays on one line for Windows
                // line endings; a lone "\n" is kept.
                message = message.Replace("\r\n", " ");

                int logLevel = QboPluginSettings.GetLogLevel();
                // Example: with the configured level at 2, Error (1) and Information (2) are
                // written and Debug (3) is dropped; 0 drops everything.
                if (logLevel > 0 && (int)level <= logLevel)
                {
                    // If format parameters provided apply these to the string now
                    if (fmtParams != null && fmtParams.Length > 0)
                    {
                        for (int i = 0; i < fmtParams.Length; i++)
                        {
                            if (fmtParams[i] is String)
                            {
                                // String arguments are flattened in place, so the caller's array
                                // is changed.
                                fmtParams[i] = ((string)fmtParams[i]).Replace("\r\n", " ");
                            }
                        }
                        // Formatting runs only when arguments are given, so a message without
                        // arguments may contain literal braces.
                        message = String.Format(message, fmtParams);
                    }
                    // Log the provided message with a timestamp

                    string strLogMessage = "";
                    // The type name is added as a fourth column only when a type with a full name
                    // is passed.
                    if (loggingType == null || loggingType.FullName == null)
                    {
                        strLogMessage = string.Format(MessageFormat3, DateTime.Now, LogLevels[level], message);
                    }
                    else
                    {
                        strLogMessage = string.Format(MessageFormat4, DateTime.Now, LogLevels[level], message,
                            loggingType != null ? loggingType.FullName : null);
                    }
                    m_logFile.WriteLine(strLogMessage);
                    // Flushing after every line puts the entry on disk even if Close is never
                    // called.
                    m_logFile.Flush();
                    Console.Out.WriteLine(strLogMessage);
                }
            }
            catch (Exception ex)
            {
                // Tell user log file write failed
                Console.WriteLine("Logger failed to write to log file, Exception = " + ex.Message + " : " + ex.StackTrace);
            }
        }

        protected void CloseFile()
        {
            if (m_logFile != null)
            {
                m_logFile.Flush();
                m_logFile.Close();
            }
        }

        /// <summary>
        /// Because this parameter uses params, format arguments can be passed inline after
        /// loggingType, while LogDebug and LogInformation need an explicit array.
        /// </summary>
        public static void LogError(string message, Type loggingType = null, params object[] fmtParams)
        {
            lock (m_logger) { m_logger.WriteMessage(LogLevel.Error, message, loggingType, fmtParams); }
        }

        public static void LogDebug(string message, Type loggingType = null, object[] fmtParams = null)
        {
            lock (m_logger) { m_logger.WriteMessage(LogLevel.Debug, message, loggingType, fmtParams); }
        }

        public static void LogInformation(string message, Type loggingType = null, object[] fmtParams = null)
        {
            lock (m_logger) { m_logger.WriteMessage(LogLevel.Information, message, loggingType, fmtParams); }
        }

        public static void Close()
        {
            // Closing does not reset m_logFile, so later log calls reach the closed writer and
            // their errors go to the console.
            lock (m_logger) { m_logger.CloseFile(); }
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing path flushes and closes the file like CloseFile does, but without its null
        /// check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_logFile.Flush();
                m_logFile.Close();
            }
        }
        #endregion
    }
}
