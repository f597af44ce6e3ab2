/*
 * Forwards UniRx ObservableLogger entries to Unity's console, filtered by logger name. Enable
 * shows only the names in loggerNames, Disable hides those names, and None shows everything. Every
 * logger name seen so far is also kept in the public runtimeLoggerNames array, which shows which
 * names exist for the filter.
 */
using UnityEngine;
using UniRx;
using UniRx.Diagnostics;

using System;
using System.Linq;
using System.Collections.Generic;

public class DebugLogPresenter : MonoBehaviour
{
    [SerializeField]
    private DebugLogPresenter.AllowMode mode;

    [SerializeField]
    private string[] loggerNames;

    public string[] runtimeLoggerNames;

    /// <summary>
    /// Used as a set of seen logger names; each key is stored as its own value.
    /// </summary>
    private Dictionary<string, string> dict = new Dictionary<string, string>();
    public enum AllowMode
    {
        None,
        Enable,
        Disable
    }

    private void Awake()
    {
        // AddTo ends the subscription when this component is destroyed.
        ObservableLogger.Listener.Subscribe(entry =>
                {
                    if (!dict.ContainsKey(entry.LoggerName))
                    {
                        dict.Add(entry.LoggerName, entry.LoggerName);
                    }
                    // Rebuilt on every entry, filtered or not, so the list includes names that the
                    // filter hides.
                    runtimeLoggerNames = dict.Values.ToArray();

                    if (mode == AllowMode.Enable)
                    {
                        // In Enable mode an empty loggerNames list hides every entry.
                        if (Array.FindIndex(loggerNames, (src) => { return src == entry.LoggerName; }) == -1)
                        {
                            return;
                        }
                    }
                    else if (mode == AllowMode.Disable)
                    {
                        if (Array.FindIndex(loggerNames, (src) => { return src == entry.LoggerName; }) != -1)
                        {
                            return;
                        }
                    }

                    Action<string, UnityEngine.Object> logMethod;
                    // Only Error and Warning get their own console calls; every other type,
                    // Exception and Assert included, goes to Debug.Log.
                    if (entry.LogType == UnityEngine.LogType.Error)
                    {
                        logMethod = Debug.LogError;
                    }
                    else if (entry.LogType == UnityEngine.LogType.Warning)
                    {
                        logMethod = Debug.LogWarning;
                    }
                    else
                    {
                        logMethod = Debug.Log;
                    }
                    // The 00 format pads without truncating: 5 ms prints as 05 and 250 ms as 250.
                    // Passing the entry's context lets the console link the message to that
                    // object.
                    logMethod(
                            string.Format(
                                "({0:00}:{1:00}:{2:00}.{3:00}) @{4} : {5}"
                                , entry.Timestamp.Hour
                                , entry.Timestamp.Minute
                                , entry.Timestamp.Second
                                , entry.Timestamp.Millisecond
                                , entry.LoggerName
                                , entry.Message
                                ),
                            entry.Context
                             );
                }).AddTo(this);
    }
}
