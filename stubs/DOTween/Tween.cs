// Replacement for DOTween's tween types (DG.Tweening): a Tweener eases one value from where it
// starts to an end value, a Sequence runs tweens and callbacks on one timeline; both play on the
// engine stand-in's frame loop (see DOTween.cs) and call back when they end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
    /// <summary>Unset is the default ease, an out-quad curve.</summary>
    public enum Ease { Unset, Linear, OutQuad, OutCubic, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween
    {
        internal object id;
        internal UnityEngine.Object target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal EaseFunction customEase;
        internal bool autoKill = true, playing = true, complete, killed, nested;
        internal readonly int bornFrame = Time.frameCount;
        internal TweenCallback onComplete;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        /// <summary>True when the object that the tween drives (or one of a sequence's) is destroyed.</summary>
        internal virtual bool TargetGone { get { return !ReferenceEquals(target, null) && target == null; } }

        /// <summary>Moves the tween to position p on its timeline (delay included), applying the value.</summary>
        internal void Goto(float p)
        {
            elapsed = Math.Min(p, FullDuration);
            if (p < delay) return;
            var total = loops < 0 ? float.PositiveInfinity : duration * loops;
            var q = Math.Min(p - delay, total);
            var loop = duration <= 0 ? 0 : (int)Math.Min(Math.Floor(q / duration), loops < 0 ? int.MaxValue : loops - 1);
            var local = duration <= 0 ? 0 : Math.Min(q - loop * duration, duration);
            Render(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - local : local, loop);
            if (q < total || complete) return;
            complete = true;
            if (!nested) playing = false;
            onComplete?.Invoke();
        }

        internal abstract void Render(float t, int loop);

        /// <summary>Puts the tween back to its start, values included.</summary>
        internal virtual void Rewind() { elapsed = 0; complete = false; }

        internal float Eased(float t)
        {
            if (duration <= 0) return 1;
            if (customEase != null) return customEase(t, duration, 1.70158f, 0);
            var x = t / duration;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.OutCubic: return 1 - (1 - x) * (1 - x) * (1 - x);
                case Ease.OutBounce:
                    // Four falling arcs, each smaller than the last, that touch 1 at their ends.
                    if (x < 1 / 2.75f) return 7.5625f * x * x;
                    if (x < 2 / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
                    if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
                    x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
                default: return 1 - (1 - x) * (1 - x);
            }
        }
    }

    /// <summary>A tween of one value: it reads its start value when it first runs, after its delay.</summary>
    public class Tweener : Tween
    {
        Action capture;
        Action<float> apply;
        bool started;

        internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var start = default(T);
            var tw = new Tweener { target = target, duration = duration };
            tw.capture = () => start = get();
            tw.apply = f => set(lerp(start, end, f));
            return DOTween.Add(tw);
        }

        internal override void Render(float t, int loop)
        {
            if (!started) { started = true; capture(); }
            apply(Eased(t));
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (started) apply(Eased(0));
        }
    }

    /// <summary>A timeline of tweens and callbacks: Append puts a tween after the others, Join beside the last appended.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float lastStart, last = -1;
        int lastLoop;

        internal override bool TargetGone { get { return items.Exists(i => i.tween != null && i.tween.TargetGone); } }

        public Sequence Append(Tween t)
        {
            if (t == null) return this;
            lastStart = duration;
            return Join(t);
        }

        public Sequence Join(Tween t)
        {
            if (t == null) return this;
            t.nested = true;
            DOTween.active.Remove(t);
            items.Add((lastStart, t, null));
            duration = Math.Max(duration, lastStart + (float.IsInfinity(t.FullDuration) ? t.delay + t.duration : t.FullDuration));
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence AppendCallback(TweenCallback callback) { items.Add((duration, null, callback)); return this; }

        internal override void Render(float t, int loop)
        {
            if (loop != lastLoop)
            {
                var forward = loopType == LoopType.Restart || lastLoop % 2 == 0;
                Pass(last, forward ? duration : 0);
                if (loopType == LoopType.Restart) RewindItems(); else last = forward ? duration : 0;
                lastLoop = loop;
            }
            Pass(last, t);
            last = t;
        }

        /// <summary>Moves every item that lies between from and to; callbacks fire when passed forward.</summary>
        void Pass(float from, float to)
        {
            float lo = Math.Min(from, to), hi = Math.Max(from, to);
            foreach (var (at, tween, callback) in items.ToArray())
            {
                if (tween != null && at <= hi && at + tween.FullDuration >= lo) tween.Goto(Mathf.Clamp(to - at, 0, tween.FullDuration));
                if (callback != null && to > from && at > from && at <= to) callback();
            }
        }

        void RewindItems()
        {
            for (var i = items.Count - 1; i >= 0; i--) items[i].tween?.Rewind();
            last = -1;
        }

        internal override void Rewind()
        {
            base.Rewind();
            RewindItems();
            lastLoop = 0;
        }
    }
}
