// Replacement for UniRx.Diagnostics: named loggers whose entries go to ObservableLogger.Listener
// (the game's DebugLogPresenter relays them to the engine's Debug log).
using System;
using UnityEngine;

namespace UniRx.Diagnostics
{
    public class LogEntry
    {
        public string LoggerName { get; }
        public LogType LogType { get; }
        public string Message { get; }
        public DateTime Timestamp { get; }
        public UnityEngine.Object Context { get; }
        public LogEntry(string loggerName, LogType logType, string message, DateTime timestamp, UnityEngine.Object context = null)
        {
            LoggerName = loggerName; LogType = logType; Message = message; Timestamp = timestamp; Context = context;
        }
    }

    public static class ObservableLogger
    {
        static readonly Subject<LogEntry> listener = new Subject<LogEntry>();
        public static IObservable<LogEntry> Listener { get { return listener; } }

        internal static void Write(LogEntry entry) { listener.OnNext(entry); }
    }

    public class Logger
    {
        public string Name { get; }
        public Logger(string loggerName) { Name = loggerName; }

        void Write(LogType type, object message) { ObservableLogger.Write(new LogEntry(Name, type, message?.ToString() ?? "Null", DateTime.Now)); }

        /// <summary>
        /// Log takes no context object in this stub, so every entry's Context stays null; UniRx's
        /// Logger.Log also accepts an optional context.
        /// </summary>
        public void Log(object message) { Write(LogType.Log, message); }
        public void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public void Warning(object message) { Write(LogType.Warning, message); }
        public void WarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public void Error(object message) { Write(LogType.Error, message); }
        public void ErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
    }
}
