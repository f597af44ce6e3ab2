using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>Runs the action after the given number of frames, on this behaviour's coroutines.</summary>
    public static void Invoke(this MonoBehaviour self, int frames, Action action)
    {
        self.StartCoroutine(AfterFrames(frames, action));
    }

    static IEnumerator AfterFrames(int frames, Action action)
    {
        for (var i = 0; i < frames; i++) yield return null;
        action();
    }
}
