/*
 * Writes plain-text log entries to files under AppSettings.LogFileDir. Each public Log method
 * checks a cached flag derived from LogLevel, then hands a formatted message to MessageLogger.
 * MessageLogger calls CreateLogFileIfNeeded so that AppSettings.LogFilePath names a file under the
 * size limit with a device, app and user header, then appends the entry. The current file path is
 * shared state held in AppSettings and rewritten on rotation. MessageTaskLogger instead writes a
 * separate new file per call, and write failures inside the try blocks are swallowed.
 */
using System;
using System.IO;
using System.Text;

namespace Eldavel.Mobile.Shared.Logging
{
    using Environment = System.Environment;

    public static class Logger
    {
        #region Fields

        /// <summary>
        /// GetMessage writes this text in place of a null argument.
        /// </summary>
        private const string DATA_NULL = "NULL";
        /// <summary>
        /// Day stamp that starts every rotated or task file name; the file counters count names
        /// with this prefix.
        /// </summary>
        private const string FORMAT_DATEFILE = "yyyyMMdd";
        private const string FORMAT_EXCEPTION = "{0} {1}";

        /// <summary>
        /// Limit counted in units of COUNT_LOGFILEBYTE bytes, so 250 × 1024 = 256000 bytes triggers
        /// rotation in CheckSize.
        /// </summary>
        private const int COUNT_MAXLOGFILESIZE = 250;
        private const int COUNT_LOGFILEBYTE = 1024;

        private static LogLevel _loggingLevel;

        /// <summary>
        /// Cached by SetLogLevels so each Log call tests one bool instead of comparing levels.
        /// </summary>
        private static bool IsFatalLogAllowed;
        private static bool IsErrorLogAllowed;
        private static bool IsWarnLogAllowed;
        private static bool IsInfoLogAllowed;
        private static bool IsDebugLogAllowed;
        private static bool IsTraceLogAllowed;

        #endregion Fields

        /// <summary>
        /// The flags are computed here from the default level, and again whenever LogLevel is
        /// assigned.
        /// </summary>
        static Logger() => SetLogLevels();

        #region Helper Methods

        /// <summary>
        /// Must run after every change to _loggingLevel; the static constructor and the LogLevel
        /// setter are its callers.
        /// </summary>
        private static void SetLogLevels()
        {
            // None acts as "log everything" for Fatal down to Debug, while Trace is enabled only
            // by Trace itself, which also enables every other level. For example, Info enables
            // Fatal, Error, Warn and Info.
            IsFatalLogAllowed = _loggingLevel == LogLevel.None || _loggingLevel == LogLevel.Trace || _loggingLevel == LogLevel.Debug || _loggingLevel == LogLevel.Warn || _loggingLevel == LogLevel.Info || _loggingLevel == LogLevel.Error || _loggingLevel == LogLevel.Fatal;
            IsErrorLogAllowed = _loggingLevel == LogLevel.None || _loggingLevel == LogLevel.Trace || _loggingLevel == LogLevel.Debug || _loggingLevel == LogLevel.Warn || _loggingLevel == LogLevel.Info || _loggingLevel == LogLevel.Error;
            IsInfoLogAllowed = _loggingLevel == LogLevel.None || _loggingLevel == LogLevel.Trace || _loggingLevel == LogLevel.Debug || _loggingLevel == LogLevel.Info;
            IsWarnLogAllowed = _loggingLevel == LogLevel.None || _loggingLevel == LogLevel.Trace || _loggingLevel == LogLevel.Debug || _loggingLevel == LogLevel.Info || _loggingLevel == LogLevel.Warn;
            IsDebugLogAllowed = _loggingLevel == LogLevel.None || _loggingLevel == LogLevel.Trace || _loggingLevel == LogLevel.Debug;
            IsTraceLogAllowed = _loggingLevel == LogLevel.Trace;
        }

        #endregion Helper Methods

        #region Public Methods

        /// <summary>
        /// The setter stores the value and recomputes the Is*LogAllowed flags.
        /// </summary>
        public static LogLevel LogLevel
        {
            get => _loggingLevel;
            set { _loggingLevel = value; SetLogLevels(); }
        }

        /// <summary>
        /// The flag check comes before GetMessage, so arguments are not converted at disabled
        /// levels. isSync defaults to true, so class and method are written.
        /// </summary>
        public static void LogError(string className, string methodName, string message, params object[] args)
        {
            if (!IsErrorLogAllowed) return;
            MessageLogger(LogLevel.Error, className, methodName, GetMessage(message, args), null);
        }

        public static void LogDebug(string className, string methodName, string message, params object[] args)
        {
            if (!IsDebugLogAllowed) return;
            MessageLogger(LogLevel.Debug, className, methodName, GetMessage(message, args), null);
        }

        public static void LogTrace(string className, string methodName, string message, params object[] args)
        {
            if (!IsTraceLogAllowed) return;
            MessageLogger(LogLevel.Trace, className, methodName, GetMessage(message, args), null);
        }

        public static void LogInfo(string className, string methodName, string message, params object[] args)
        {
            if (!IsInfoLogAllowed) return;
            MessageLogger(LogLevel.Info, className, methodName, GetMessage(message, args), null);
        }

        /// <summary>
        /// Defaults to isSync true and isHandled false, which writes no exception label but keeps
        /// the class and method lines.
        /// </summary>
        public static void LogException(string className, string methodName, string message, Exception ex, string sTrace)
            => LogException(className, methodName, message, ex, sTrace, true, false);
        public static void LogException(string className, string methodName, string message, Exception ex, string sTrace, bool isSync)
            => LogException(className, methodName, message, ex, sTrace, isSync, false);
        /// <summary>
        /// isHandled wins over isSync: true writes "Handled Exception", while false with isSync
        /// false writes "Unhandled Exception" and drops the class and method lines. ex is
        /// dereferenced, so it must not be null.
        /// </summary>
        public static void LogException(string className, string methodName, string message, Exception ex, string sTrace, bool isSync, bool isHandled)
        {
            if (!IsErrorLogAllowed) return;
            MessageLogger(LogLevel.Error, className, methodName, FORMAT_EXCEPTION.Format(message, ex.Message), sTrace, isSync, isHandled);
        }

        #endregion Public Methods

        #region Helper Methods

        /// <summary>
        /// A single argument is numbered 1, as in "Saved, Arg 1:5", while several are numbered from
        /// 0, as in "Saved, Arg 0:5, Arg 1:NULL".
        /// </summary>
        private static string GetMessage(string message, params object[] args)
        {
            if (args == null || args.Length == 0)
                return message;

            if (args.Length == 1)
                return message + ", Arg 1:" + (args[0] == null ? DATA_NULL : args[0].ConvertToString());

            var sb = new StringBuilder(message);
            for (int i = 0; i < args.Length; i++)
            {
                var data = args[i] == null ? DATA_NULL : args[i].ConvertToString();
                sb.Append(string.Format(", Arg {0}:{1}", i, data));
            }

            return sb.ConvertToString();
        }

        /// <summary>
        /// The file name is day stamp, task id and the count of files already matching that prefix,
        /// so for task 7 with two matching files the name ends in _7_2.log. Returns the path, or a
        /// fixed error text if any step throws, so the result is not always a path.
        /// </summary>
        public static string MessageTaskLogger(LogLevel level, string className, string method, int taskID, string json)
        {
            // Setting the log file
            try
            {
                string newFileIdentifier = $"{DateTime.Now.ToDateTimeString(FORMAT_DATEFILE)}_{taskID}";

                // Create Directory if not exist
                if (!Directory.Exists(AppSettings.LogFileDir))
                    Directory.CreateDirectory(AppSettings.LogFileDir);

                int noOfSameLogFiles = Directory.GetFiles(AppSettings.LogFileDir, newFileIdentifier + "*").Length;

                // File.Create on the next line truncates any file at this path, and its handle is
                // closed at once so the appends can open it.
                string logFilePath = Path.Combine(AppSettings.LogFileDir, $"{newFileIdentifier}_{noOfSameLogFiles}.log");

                // Create Log File if not exist
                using (File.Create(logFilePath)) { }

                File.AppendAllText(logFilePath, $"Device Name: {AppSettings.AppSpecificConfig.DeviceName}{Environment.NewLine}" +
                                            $"App Version: {AppSettings.AppSpecificConfig.AppVersion}{Environment.NewLine}" +
                                            $"Environment: {Environment.NewLine}{AppSettings.AppSpecificConfig.EnvName}");

                if (AppSettings.LocalUser != null)
                {
                    var userInfo = $"Logged in User: {AppSettings.LocalUser.FullName}{Environment.NewLine}{Environment.NewLine}";
                    var logContent = File.ReadAllText(logFilePath);
                    if (!logContent.StringContains(userInfo))
                    {
                        File.AppendAllText(logFilePath, userInfo + Environment.NewLine);
                    }
                }

                using (StreamWriter sw = new StreamWriter(logFilePath, true))
                {
                    sw.WriteLine($"Log Level: {level}{Environment.NewLine}");
                    sw.WriteLine($"Date: {DateTime.Now.ConvertToString()}{Environment.NewLine}");
                    sw.WriteLine($"Class: {className}{Environment.NewLine}");
                    sw.WriteLine($"Method: {method}{Environment.NewLine}");
                    sw.WriteLine($"Json: {json}{Environment.NewLine}");

                    sw.Close();
                }

                return logFilePath;
            }
            catch (Exception) when (true)
            {
                return "Error While Creating Log on [MessageTaskLogger]";
            }
            // Setting theLog File
        }

        /// <summary>
        /// Class and method are written only when isHandled or isSync is true, and any exception is
        /// swallowed, so a failed write loses the entry.
        /// </summary>
        private static void MessageLogger(LogLevel level, string className, string method, string message, string sTrace, bool isSync = true, bool isHandled = false)
        {
            // Setting the log file
            try
            {
                // Must come first, because it may switch AppSettings.LogFilePath to a new file and
                // the writer below opens whatever path it leaves.
                CreateLogFileIfNeeded();

                // Log Input
                using (StreamWriter sw = new StreamWriter(AppSettings.LogFilePath, true))
                {
                    sw.WriteLine($"Log Level: {level}{Environment.NewLine}");

                    if (isHandled)
                        sw.WriteLine($"Handled Exception {Environment.NewLine}");
                    else if (!isSync)
                        sw.WriteLine($"Unhandled Exception {Environment.NewLine}");

                    sw.WriteLine($"Date: {DateTime.Now.ConvertToString()}{Environment.NewLine}");
                    sw.WriteLine($"Message: {message}{Environment.NewLine}");
                    if (sTrace != null) sw.WriteLine($"Stack Trace: {sTrace}{Environment.NewLine}");
                    if (isHandled | isSync)
                    {
                        sw.WriteLine($"Class: {className}{Environment.NewLine}");
                        sw.WriteLine($"Method: {method}{Environment.NewLine}");
                    }

                    sw.Close();
                }
            }
            catch (Exception) when (true)
            {
            }
            // Setting theLog File
        }

        /// <summary>
        /// Returns early only when the file exists and CheckSize reports it usable. Otherwise it
        /// creates the directory and the file at the current path, which is the new one after a
        /// rotation, and writes the header.
        /// </summary>
        private static void CreateLogFileIfNeeded()
        {
            if (File.Exists(AppSettings.LogFilePath) && CheckSize())
                return;

            if (!Directory.Exists(AppSettings.LogFileDir))
                Directory.CreateDirectory(AppSettings.LogFileDir);

            // Create Log File if not exist
            using (File.Create(AppSettings.LogFilePath)) { }

            File.AppendAllText(AppSettings.LogFilePath, $"Device Name: {AppSettings.AppSpecificConfig.DeviceName}{Environment.NewLine}" +
                                            $"App Version: {AppSettings.AppSpecificConfig.AppVersion}{Environment.NewLine}" +
                                            $"Environment: {Environment.NewLine}{AppSettings.AppSpecificConfig.EnvName}");

            // The user line is read back and appended only if absent, so it appears once per file.
            if (AppSettings.LocalUser != null)
            {
                var userInfo = $"Logged in User: {AppSettings.LocalUser.FullName}{Environment.NewLine}{Environment.NewLine}";
                var logContent = File.ReadAllText(AppSettings.LogFilePath);
                if (!logContent.StringContains(userInfo))
                {
                    File.AppendAllText(AppSettings.LogFilePath, userInfo + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Returns true while the file is under the limit. At or over it, the path is switched to
        /// "&lt;day&gt;_&lt;n&gt;.log", where n counts that day's files, and false for a missing
        /// file makes the caller create it. For example, 300000 bytes gives 300000 / 1024 = 292 ≥
        /// 250, so it rotates.
        /// </summary>
        private static bool CheckSize()
        {
            var f = new FileInfo(AppSettings.LogFilePath);
            if ((int)f.Length / COUNT_LOGFILEBYTE >= COUNT_MAXLOGFILESIZE)
            {
                // Create a new File
                string newFileIdentifier = DateTime.Now.ToDateTimeString(FORMAT_DATEFILE);

                int noOfSameLogFiles = Directory.GetFiles(AppSettings.LogFileDir, newFileIdentifier + "*").Length;

                AppSettings.LogFilePath = Path.Combine(AppSettings.LogFileDir, $"{newFileIdentifier}_{noOfSameLogFiles}.log");
            }
            else
                return true;
            return File.Exists(AppSettings.LogFilePath);
        }
        #endregion Helper Methods
    }
}
