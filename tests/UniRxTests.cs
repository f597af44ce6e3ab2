/*
 * Tests for three UI components, each run through the shared engine frame loop. Each test resets
 * the loop, builds GameObjects, writes private fields by reflection, steps frames, and checks
 * behaviour before and after the object is destroyed. The loop and Debug.Sink are static state, so
 * each test resets the loop and puts the sink back afterwards.
 */
using System.Collections.Generic;
using App.UI;
using Cymemex.Library;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Reflection;
using UnityEngine;
using UniRx;
using Xunit;
using Logger = UniRx.Diagnostics.Logger;

// The project's code that runs on UniRx (subjects, loggers, AddTo) in the stand-in engine's frame loop.
[Collection("Engine")]
public class UniRxTests
{
    /// <summary>
    /// A wrong field name makes GetField return null, so SetValue throws and the test fails at
    /// once.
    /// </summary>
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
        // The original sink is restored in finally, so later tests write to it again even if an
        // assert fails.
        Debug.Sink = (type, line) => lines.Add(type + " " + line);
        try
        {
            var go = new GameObject("DebugLog");
            var presenter = go.AddComponent<DebugLogPresenter>();
            // In Disable mode, listed names are blocked: only the Shop line is expected to pass.
            Set(presenter, "mode", DebugLogPresenter.AllowMode.Disable);
            Set(presenter, "loggerNames", new[] { "Noisy" });

            new Logger("Shop").Error("no money");
            new Logger("Noisy").Log("tick");

            // The presenter records every logger it sees, in first-seen order, filtered or not.
            Assert.Equal(new[] { "Shop", "Noisy" }, presenter.runtimeLoggerNames);
            var line = Assert.Single(lines);
            Assert.StartsWith("Error (", line);
            Assert.EndsWith("@Shop : no money", line);

            Object.Destroy(go);
            // Destroy takes effect only when a frame runs, so one step is needed before the check
            // below.
            EngineLoop.Step(0.02f);
            new Logger("Shop").Error("no money");
            Assert.Single(lines);
        }
        finally { Debug.Sink = sink; }
    }

    [Fact]
    public void PandaClockSetsItsHandsAtStartAndAgainEachMinuteWhileAlive()
    {
        EngineLoop.Reset();
        var hour = new GameObject("Hour").transform;
        var minute = new GameObject("Minute").transform;
        var go = new GameObject("Clock");
        var clock = go.AddComponent<UI_PandaClock>();
        Set(clock, "hourTarget", hour);
        Set(clock, "minuteTarget", minute);
        Set(clock, "offsetMinute", 7.5f); // keeps the minute hand off 12 o'clock whatever the time

        // The first frame runs the clock's start, which sets the hands right away.
        EngineLoop.Step(0.5f);
        Assert.NotEqual(0f, minute.rotation.z);

        minute.rotation = Quaternion.identity;
        // After 58.5 seconds in total no minute has passed, and the hand stays as reset; two more
        // steps cross 60 seconds.
        for (var i = 0; i < 58; i++) EngineLoop.Step(1f);
        Assert.Equal(0f, minute.rotation.z);
        for (var i = 0; i < 2; i++) EngineLoop.Step(1f);
        Assert.NotEqual(0f, minute.rotation.z);

        Object.Destroy(go);
        minute.rotation = Quaternion.identity;
        // After destruction, a full minute passes with no update.
        for (var i = 0; i < 61; i++) EngineLoop.Step(1f);
        Assert.Equal(0f, minute.rotation.z);
    }

    [Fact]
    public void ChirashiTurnsClickableOnceEveryTweenHasCompletedAndReportsTheClick()
    {
        EngineLoop.Reset();
        var go = new GameObject("Chirashi");
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        var tweens = new[] { go.AddComponent<DoTweenControllerEx>(), go.AddComponent<DoTweenControllerEx>() };
        foreach (var t in tweens) t.OnComplete = new UnityEvent();
        var chirashi = go.AddComponent<UI_Chirashi>();
        var clicks = 0;
        chirashi.OnClickAsObservable().Subscribe(_ => clicks++);
        // One frame lets the components start before the button is checked.
        EngineLoop.Step(0.02f);

        Assert.False(button.interactable);
        tweens[0].OnComplete.Invoke();
        // The repeated completion counts once, so the button stays off.
        tweens[0].OnComplete.Invoke();
        Assert.False(button.interactable);
        tweens[1].OnComplete.Invoke();
        Assert.True(button.interactable);

        button.onClick.Invoke();
        Assert.Equal(1, clicks);
        Assert.False(button.interactable);
        for (var i = 0; i < 40; i++) EngineLoop.Step(0.02f);
        // 40 frames of 0.02 seconds is 0.8 seconds. The engine's == null is true for a destroyed
        // object.
        Assert.True(go == null);
    }
}
