// Stand-in for Unity's Debug: messages go to standard error and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Sends each message to Application.RaiseLog with its LogType. A null message becomes "null".
    /// Errors carry Environment.StackTrace, and exceptions carry their own ToString.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.ToString(), LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            Application.RaiseLog(message == null ? "null" : message.ToString(), type == LogType.Error ? Environment.StackTrace : "", type);
        }
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }
}
