// Stand-in for Unity's Debug and LogType (UnityEngine): logging to the console, also handed to the Application log handlers.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message) { Write(LogType.Log, message, null); }

        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }

        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }

        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }

        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }

        public static void LogError(object message) { Write(LogType.Error, message, null); }

        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }

        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                switch (type)
                {
                    case LogType.Log:
                        Console.Out.WriteLine(text);
                        break;
                    case LogType.Warning:
                        Console.Out.WriteLine("Warning: " + text);
                        break;
                    default:
                        Console.Out.WriteLine(type + ": " + text);
                        if (!string.IsNullOrEmpty(stackTrace)) Console.Out.WriteLine(stackTrace);
                        break;
                }
            }
            if (Application.HasLogHandlers)
            {
                Application.RaiseLog(text, stackTrace ?? new StackTrace(2, false).ToString(), type);
            }
        }
    }
}
