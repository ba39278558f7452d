// Stand-in for the Unity engine: UnityEngine.Debug and UnityEngine.LogType.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at true; Unity reports whether the player is a development build.
        /// </summary>
        public static bool isDebugBuild { get; } = true;

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args), context); }

        public static void LogException(Exception exception, Object context)
        {
            string text = exception.GetType().Name + ": " + exception.Message;
            Console.Error.WriteLine(text);
            Console.Error.WriteLine(exception.StackTrace);
            Application.RaiseLog(text, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        /// <summary>
        /// Empty here: Unity draws the line in the Scene view, but this does nothing.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        private static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type == LogType.Warning ? "Warning: " : "Error: ";
            if (type == LogType.Log)
                Console.Out.WriteLine(prefix + text);
            else
                Console.Error.WriteLine(prefix + text);
            Application.RaiseLog(text, string.Empty, type);
        }
    }
}
