using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Logger = UniRx.Diagnostics.Logger;

// The project's code that runs on UniRx (subjects, loggers, AddTo) in the stand-in engine's frame loop.
[Collection("Engine")]
public class UniRxTests
{
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    [Fact]
    public void DebugLogPresenterFiltersLoggersByNameUntilItsObjectIsDestroyed()
    {
        EngineLoop.Reset();
        var lines = new List<string>();
        var sink = Debug.Sink;
        Debug.Sink = (type, line) => lines.Add(type + " " + line);
        try
        {
            var go = new GameObject("DebugLog");
            var presenter = go.AddComponent<DebugLogPresenter>();
            Set(presenter, "mode", DebugLogPresenter.AllowMode.Disable);
            Set(presenter, "loggerNames", new[] { "Noisy" });

            new Logger("Shop").Error("no money");
            new Logger("Noisy").Log("tick");

            Assert.Equal(new[] { "Shop", "Noisy" }, presenter.runtimeLoggerNames);
            var line = Assert.Single(lines);
            Assert.StartsWith("Error (", line);
            Assert.EndsWith("@Shop : no money", line);

            Object.Destroy(go);
            EngineLoop.Step(0.02f);
            new Logger("Noisy").Log("tock");
            Assert.Equal(2, lines.Count);
            Assert.Contains("tock", lines[1]);
        }
        finally { Debug.Sink = sink; }
    }
}
