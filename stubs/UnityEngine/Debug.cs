// Stand-in for the Unity engine (UnityEngine): Debug, printing one line per log to stdout and passing it to Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log, "");
        }

        /// <summary>
        /// The context is ignored here; Unity uses it to highlight that object when the Console
        /// entry is selected.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(message, LogType.Log, "");
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write(message, LogType.Warning, "");
        }

        public static void LogError(object message, Object context = null)
        {
            Write(message, LogType.Error, "");
        }

        public static void LogException(Exception exception)
        {
            Write(exception, LogType.Exception, exception.StackTrace);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0)
        {
        }

        static void Write(object message, LogType type, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : string.Format("{0}: {1}", type, text));
            var callback = Application.logCallback;
            if (callback != null) callback(text, stackTrace, type);
        }
    }
}
