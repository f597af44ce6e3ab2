// Stand-in for the engine's Debug: every log line goes to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; standard output unless a test listens.</summary>
        public static Action<LogType, string> Sink = (type, line) => Console.WriteLine(type == LogType.Log ? line : type + ": " + line);
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Sink(LogType.Log, message?.ToString() ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Sink(LogType.Warning, message?.ToString() ?? "Null"); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Sink(LogType.Error, message?.ToString() ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Sink(LogType.Exception, exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
}
