/*
 * Writes timestamped log lines to a daily file under the plugin data folder and echoes them to the
 * console, filtered by a numeric severity threshold. A static constructor builds the level-name
 * table and the single private instance; the instance constructor picks the file date, clears the
 * folder when it grows past 20 MB, and opens the file for appending. Every public static method
 * locks on that one instance, so writes, level changes and closing are serialized. Calls after
 * Close still reach the closed writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.IO;
using System.Globalization;

namespace Telveren.Cot.Qbo.AppLib
{
    /// <summary>
    /// this class has options for
    /// none    turns off all logging of error, info and debug messages
    /// Error   Method exit errors
    /// Debug   Method trace messages of all entry and exit of methods, exceptions, etc.
    /// </summary>
    public class AppLogger : IDisposable
    {
        /// <summary>
        /// The single instance, created in the static constructor and used as the lock object by
        /// every static method.
        /// </summary>
        private static AppLogger m_logger;
        /// <summary>
        /// Stays null if opening the file failed in the constructor.
        /// </summary>
        private StreamWriter m_logFile;
        /// <summary>
        /// Display names used in the severity column of each line and by GetLogLevelEnum.
        /// </summary>
        public static Dictionary<LogLevel, string> LogLevels;

        /// <summary>
        /// Folder path followed by the date-and-"app" stem.
        /// </summary>
        const string LogFileNameFormat = "{0}{1}.log";
        const string LogFileNameDateFormat = "yyMMdd";
        /// <summary>
        /// Timestamp, level name and message; MessageFormat4 adds the logging type's full name as a
        /// fourth column.
        /// </summary>
        const string MessageFormat3 = "{0:yyyy-MM-dd HH:mm:ss}, {1}, {2}";
        const string MessageFormat4 = "{0:yyyy-MM-dd HH:mm:ss}, {1}, {2}, {3}";
        private int m_level = (int)LogLevel.Error;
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
        /// <summary>
        /// GetLogLevel locks the same object, which is fine because Monitor locks are reentrant on
        /// one thread.
        /// </summary>
        public static string GetLogLevelEnum()
        {
            lock (m_logger)
            {
                return LogLevels[(LogLevel)AppLogger.GetLogLevel()];
            }
        }
        public enum LogLevel
        {
            None = 0,         // no logging
            Error = 1,        // Method exit errors 
            Information = 2,  // Method entry and exit info
            Debug = 3         // Most verbose logging, everything.
        }
        static AppLogger()
        {
            // Must run before m_logger is created so that LogLevels is ready for any logging from
            // the instance.
            LogLevels = new Dictionary<LogLevel, string>()
            {
                { LogLevel.None, "None" },
                { LogLevel.Error, "Error" },
                { LogLevel.Information, "Info" },
            { LogLevel.Debug, "Debug" }
            };
            m_logger = new AppLogger();
        }
        private AppLogger()
        {
            DateTime timeStamp = System.DateTime.Now;
            string logFilePath;

            if (!Directory.Exists(LogFileFolder))
            {
                Directory.CreateDirectory(LogFileFolder);
            }
            else
            {
                // Finds the newest date among existing "*app.log" files so that a run soon after a
                // previous one keeps appending to the same file.
                DateTime? lastLogTimestamp = null;
                foreach (string file in Directory.EnumerateFiles(LogFileFolder, "*app.log", SearchOption.TopDirectoryOnly))
                {
                    string fileName = Path.GetFileNameWithoutExtension(file);
                    DateTime fileTime;
                    // Strips the trailing three characters ("app") from the name and parses the
                    // rest as yyMMdd; names that don't parse are ignored.
                    if (DateTime.TryParseExact(fileName.Remove(fileName.Length - 3, 3), LogFileNameDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out fileTime))
                    {
                        if (!lastLogTimestamp.HasValue)
                        {
                            lastLogTimestamp = fileTime;
                        }
                        else if (DateTime.Compare(fileTime, lastLogTimestamp.Value) > 0)
                        {
                            lastLogTimestamp = fileTime;
                        }
                    }
                }
                // The parsed date is midnight, so a file dated today with the current time 18:00
                // gives 0.75 days and is reused. A file dated yesterday is reused only until the
                // same clock time today, after which a new file named for today is started.
                if (lastLogTimestamp.HasValue && (timeStamp - lastLogTimestamp.Value).TotalDays <= 1)
                {
                    timeStamp = lastLogTimestamp.Value;
                }
            }

            // Runs before opening, so the file about to be reused may itself be deleted and then
            // recreated empty.
            ClearLogFilesIfFull();

            logFilePath = string.Format(LogFileNameFormat, LogFileFolder, string.Format("{0:yyMMdd}app", timeStamp));
            try
            {
                // Append keeps earlier lines; FileShare.Read lets other processes read the log
                // while it is held open.
                FileStream fileStream = System.IO.File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                m_logFile = new StreamWriter(fileStream);                
            }
            catch (Exception e)
            {
                Console.WriteLine("Logger failed to open log file, Exception = " + e.Message + " : " + e.StackTrace);
            }
        }
        /// <summary>
        /// Sums the sizes of all top-level ".log" files. If they exceed 20 × 1024 × 1024 =
        /// 20,971,520 bytes, it tries to delete every one of them rather than only the oldest.
        /// </summary>
        private void ClearLogFilesIfFull()
        {
            Int64 total = 0;
            DirectoryInfo logFolder = new DirectoryInfo(LogFileFolder);
            if (logFolder != null && logFolder.Exists)
            {
                foreach (FileInfo file in logFolder.GetFiles("*.log", SearchOption.TopDirectoryOnly))
                {
                    System.Threading.Interlocked.Add(ref total, file.Length);
                }
            }
            // 20 megabytes
            if (total > 1024 * 1024 * 20)
            {
                foreach (FileInfo file in logFolder.GetFiles("*.log", SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch
                    {
                        // File is possibly busy, skip it.
                    }
                }
            }
        }
        protected void WriteMessage(LogLevel level, string message, Type loggingType = null, object[] fmtParams = null)
        {
            try
            {
                // remove newlines
                message = message.Replace("\r\n", " ");
                // The threshold comes from QboPluginSettings, not from m_level set by SetLogLevel.
                // With a setting of 2, Error (1) and Information (2) are written and Debug (3) is
                // dropped; 0 drops everything.
                int logLevel = QboPluginSettings.GetLogLevel();
                if (logLevel > 0 && (int)level <= logLevel )
                {
                    // The message is treated as a format string only when arguments are present,
                    // so braces in a plain message are left alone. String arguments are rewritten
                    // in the caller's own array.
                    if (fmtParams != null && fmtParams.Length > 0)
                    {
                        for (int i = 0; i < fmtParams.Length; i++)
                            if (fmtParams[i] is string)
                            {
                                fmtParams[i] = ((string)fmtParams[i]).Replace("\r\n", " ");
                            }
                        message = string.Format(message, fmtParams);
                    }

                    // timestamp, severity, message, logging type
                    string logConsoleMesg = "";
                    // Without a type, the line has three columns; with one, its full name is
                    // appended as a fourth.
                    if (loggingType == null || loggingType.FullName == null)
                    {
                        logConsoleMesg = string.Format(MessageFormat3, DateTime.Now, LogLevels[level], message);
                    }
                    else
                    {
                        logConsoleMesg = string.Format(MessageFormat4, DateTime.Now, LogLevels[level], message, loggingType != null ? loggingType.FullName : null);
                    }
                    m_logFile.WriteLine(logConsoleMesg);
                    // Flushes after every line so readers of the shared file and a crash just
                    // after the call do not lose it.
                    m_logFile.Flush();
                    Console.Out.WriteLine(logConsoleMesg); 
                }
            }
            catch (Exception e)
            {
                // Any failure, including formatting errors or a missing file, is reported to the
                // console and never reaches the caller.
                Console.WriteLine("Logger failed to write to log file, Exception = " + e.Message + " : " + e.StackTrace);
            }
        }

        /// <summary>
        /// Close the file for the member pointer
        /// </summary>
        protected void CloseFile()
        {
            if (m_logFile != null)
            {
                m_logFile.Flush();
                m_logFile.Close();
            }
        }
        /// <summary>
        ///  Write error message to log file
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggingType"></param>
        /// <param name="fmtParms"></param>
        public static void LogError(string message, Type loggingType = null, params object[] fmtParams)
        {
            lock (m_logger)
            {
                m_logger.WriteMessage(LogLevel.Error, message, loggingType, fmtParams);
            }
        }
        /// <summary>
        ///  Write debug application message to log file
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggingType"></param>
        /// <param name="fmtParms"></param>
        public static void LogDebug(string message, Type loggingType = null, object[] fmtParams = null)
        {
            lock (m_logger)
            {
                m_logger.WriteMessage(LogLevel.Debug, message, loggingType, fmtParams);
            }
        }

        /// <summary>
        /// Write information message to log file
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loggingType"></param>
        /// <param name="fmtParms"></param>
        public static void LogInformation(string message, Type loggingType = null, object[] fmtParams = null)
        {
            lock (m_logger)
            {
                m_logger.WriteMessage(LogLevel.Information, message, loggingType, fmtParams);
            }
        }
        /// <summary>
        /// Close the log file
        /// </summary>
        public static void Close()
        {
            lock (m_logger)
            {
                m_logger.CloseFile();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unlike CloseFile, this does not check m_logFile for null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_logFile.Flush();
                m_logFile.Close();
            }
        }

        /// <summary>
        /// The log subfolder of the plugin data folder; the trailing backslash lets names be
        /// concatenated directly.
        /// </summary>
        private string LogFileFolder
        {
            get
            {
                // gets the log folder in Plugindata folder
                return QboPluginSettings.PluginDataFolder() + @"log\";
            }
        }

    }
}
