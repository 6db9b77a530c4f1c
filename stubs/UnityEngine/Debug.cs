// Stand-in for Unity's Debug: prints each message with its level to standard output and raises
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            // Unlike Unity, plain logs pass no stack trace.
            Application.Write(Convert.ToString(message), "", LogType.Log);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Application.Write(Convert.ToString(message), "", LogType.Warning);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Application.Write(Convert.ToString(message), Environment.StackTrace, LogType.Error);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Application.Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    /// <summary>
    /// Unity has Assert after Error, so later values here are one lower.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }
}
