// Stand-in for UnityEngine.Debug and the unity logger: log lines written to standard output.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public partial interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public partial interface ILogger : ILogHandler
    {
        void Log(LogType logType, object message);
        void Log(string tag, object message);
        void LogError(string tag, object message);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    /// <summary>Writes log lines to standard output: "Warning: ", "Error: " and "Exception: " prefix the other kinds.</summary>
    internal sealed partial class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            Debug.Write(logType, message);
        }

        public void LogException(Exception exception, Object context)
        {
            Debug.Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
    }

    public partial class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        public bool IsLogTypeAllowed(LogType logType)
        {
            return logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
        }

        private static string Text(object message) => message == null ? "Null" : message is Object o && !o ? "null" : message.ToString();

        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", Text(message)); }
        public void Log(LogType logType, string tag, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}: {1}", tag, Text(message)); }
        public void Log(string tag, object message) => Log(LogType.Log, tag, message);
        public void LogError(string tag, object message) => Log(LogType.Error, tag, message);
        public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
        public void LogException(Exception exception) { if (logEnabled) logHandler.LogException(exception, null); }
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
    }

    public partial class Debug
    {
        private static readonly ILogger s_Logger = new Logger(new ConsoleLogHandler());

        public static ILogger unityLogger => s_Logger;
        /// <summary>
        /// Fixed at true in this stub, unlike Unity, where it is false in a player built without
        /// the development option.
        /// </summary>
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, string message)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.Out.WriteLine(prefix + message);
            // Log handlers here get an empty stack trace, unlike Unity, which passes the call's
            // stack trace to logMessageReceived.
            Application.RaiseLog(message, type);
        }

        public static void Log(object message) => s_Logger.Log(LogType.Log, message);
        public static void LogWarning(object message) => s_Logger.Log(LogType.Warning, message);
        public static void LogError(object message) => s_Logger.Log(LogType.Error, message);
        public static void LogException(Exception exception) => s_Logger.LogException(exception);
        public static void LogFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Log, format, args);
    }
}
