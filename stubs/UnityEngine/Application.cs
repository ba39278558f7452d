// Stand-in for the Unity engine: UnityEngine.Application and UnityEngine.RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    public partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Fixed here; Unity gives the project's version.
        /// </summary>
        public static string version { get; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                    return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS())
                    return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // Unity derives this from company and product names; here an environment variable
                // or local application data decides it.
                string path = Environment.GetEnvironmentVariable("DRAGON_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dragon");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }
    }
}
