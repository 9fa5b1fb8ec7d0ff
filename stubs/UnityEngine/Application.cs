// Stand-in for the Unity engine (UnityEngine): Application (paths, platform, level loading, quit, log callback), RuntimePlatform, LogType.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        public static string loadedLevelName { get; internal set; } = "";

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        // The folder named by the environment variable PERSISTENT_DATA_PATH, else ./PersistentData; read at every access.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The data files copied beside the assemblies.
        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        public static void LoadLevel(string name)
        {
            Host.LoadLevel(name, null);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            return Host.LoadLevel(levelName, op) ? op : null;
        }

        public static void Quit()
        {
            Host.Quit();
        }
    }
}
