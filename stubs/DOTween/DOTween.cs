// Replacement for DOTween's entry point and its settings/control extension methods
// (DG.Tweening.DOTween, TweenSettingsExtensions, TweenExtensions). Live tweens are advanced on
// EngineLoop.OnUpdate by Time.deltaTime; a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; EngineLoop.OnUpdate += Update; }
            active.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (var t in active.ToArray())
            {
                // A tween made before the engine was reset (tests) belongs to a world that is gone.
                if (t.killed || t.bornFrame > Time.frameCount || t.TargetGone) { t.Kill(); continue; }
                // Like the real player, a new tween starts moving on the frame after the one it was made in.
                if (!t.playing || t.bornFrame == Time.frameCount) continue;
                t.Goto(t.elapsed + Time.deltaTime);
                if (t.complete && t.autoKill) t.Kill();
            }
        }

        public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly) { }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Tweener.Make(null, getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        /// <summary>A tween of no object: setter gets the eased value from startValue to endValue.</summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return Tweener.Make(null, () => startValue, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        public static void KillAll(bool complete = false)
        {
            foreach (var t in active.ToArray()) t.Kill(complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.customEase = null; return t; }
        public static T SetEase<T>(this T t, EaseFunction ease) where T : Tween { t.customEase = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Plays a paused tween on; a finished one stays finished (use Restart).</summary>
        public static T Play<T>(this T t) where T : Tween { if (!t.killed && !t.complete) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t.killed) return;
            t.Rewind();
            if (!includeDelay) t.elapsed = t.delay;
            t.playing = true;
        }

        /// <summary>Stops the tween for good; with complete it first jumps to its end, callbacks included.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete && !float.IsInfinity(t.FullDuration)) t.Goto(t.FullDuration);
            t.killed = true;
            t.playing = false;
            DOTween.active.Remove(t);
        }

        public static bool IsPlaying(this Tween t) { return !t.killed && t.playing; }
        public static bool IsComplete(this Tween t) { return t.complete; }
    }
}
