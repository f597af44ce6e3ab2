// Replacement for UniRx's Observable: the factories and operators that the game calls. Timers
// and frame counts run on the engine stand-in's frame loop (EngineLoop.OnUpdate, after Update).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public enum FrameCountType { Update }

    /// <summary>Work that runs at each frame of the engine loop until it returns false.</summary>
    static class FrameLoop
    {
        static readonly List<Func<bool>> ticks = new List<Func<bool>>();
        static FrameLoop() { EngineLoop.OnUpdate += Run; }

        static void Run()
        {
            foreach (var tick in ticks.ToArray())
            {
                bool keep;
                try { keep = tick(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); keep = false; }
                if (!keep) ticks.Remove(tick);
            }
        }

        public static IDisposable Add(Func<bool> tick)
        {
            var live = true;
            ticks.Add(() => live && tick());
            return Disposable.Create(() => live = false);
        }

        /// <summary>Runs act once the game time has moved on by seconds (0: at this frame's loop).</summary>
        public static IDisposable After(double seconds, Action act)
        {
            var start = Time.time;
            return Add(() =>
            {
                if (Time.time < start) start = Time.time; // the clock was reset
                if (Time.time - start < seconds) return true;
                act(); return false;
            });
        }

        /// <summary>Runs act at the frame loop of the frame that comes frames after this one.</summary>
        public static IDisposable AfterFrames(int frames, Action act)
        {
            var start = Time.frameCount;
            return Add(() =>
            {
                if (Time.frameCount < start) start = Time.frameCount;
                if (Time.frameCount - start < frames) return true;
                act(); return false;
            });
        }
    }

    public static class Observable
    {
        static IObservable<T> Make<T>(Func<IObserver<T>, IDisposable> subscribe) { return new AnonymousObservable<T>(subscribe); }

        static IDisposable Both(IDisposable a, IDisposable b) { return Disposable.Create(() => { a.Dispose(); b.Dispose(); }); }

        public static IObservable<T> Return<T>(T value)
        {
            return Make<T>(o => { o.OnNext(value); o.OnCompleted(); return null; });
        }

        /// <summary>Sends 0 once dueTime has passed, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Make<long>(o => FrameLoop.After(dueTime.TotalSeconds, () => { o.OnNext(0); o.OnCompleted(); }));
        }

        /// <summary>Sends 0, 1, 2, ... once each period, at most once a frame.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Make<long>(o =>
            {
                var start = Time.time;
                long count = 0;
                return FrameLoop.Add(() =>
                {
                    if (Time.time < start) start = Time.time;
                    if (Time.time - start >= (count + 1) * period.TotalSeconds) o.OnNext(count++);
                    return true;
                });
            });
        }

        /// <summary>Sends the frame count at each frame after the one it was subscribed in.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Make<long>(o =>
            {
                var from = Time.frameCount;
                return FrameLoop.Add(() => { if (Time.frameCount != from) o.OnNext(Time.frameCount); return true; });
            });
        }

        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
        {
            return Make<T>(o =>
            {
                Action<T> handler = o.OnNext;
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });
        }

        /// <summary>Every value of every source; completes when all of them have completed.</summary>
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return Make<T>(o =>
            {
                var all = new CompositeDisposable();
                var left = sources.Length;
                if (left == 0) o.OnCompleted();
                foreach (var s in sources)
                    all.Add(s.Subscribe(o.OnNext, o.OnError, () => { if (--left == 0) o.OnCompleted(); }));
                return all;
            });
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, IObservable<T> second) { return Merge(new[] { first, second }); }

        /// <summary>Pairs up the n-th value of every source into one list.</summary>
        public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources)
        {
            var list = sources.ToArray();
            return Make<IList<T>>(o =>
            {
                var queues = list.Select(_ => new Queue<T>()).ToArray();
                var done = new bool[list.Length];
                var all = new CompositeDisposable();
                for (var i = 0; i < list.Length; i++)
                {
                    var k = i;
                    all.Add(list[k].Subscribe(v =>
                    {
                        queues[k].Enqueue(v);
                        if (queues.All(q => q.Count > 0)) o.OnNext(queues.Select(q => q.Dequeue()).ToList());
                        if (Enumerable.Range(0, list.Length).Any(j => done[j] && queues[j].Count == 0)) o.OnCompleted();
                    }, o.OnError, () =>
                    {
                        done[k] = true;
                        if (queues[k].Count == 0) o.OnCompleted();
                    }));
                }
                return all;
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Make<T>(o => source.Subscribe(v => { if (predicate(v)) o.OnNext(v); }, o.OnError, o.OnCompleted));
        }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Make<T>(o =>
            {
                var left = count;
                return source.Subscribe(v => { if (left > 0) left--; else o.OnNext(v); }, o.OnError, o.OnCompleted);
            });
        }

        /// <summary>Passes each value and the completion on after dueTime of game time.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Delayed(source, act => FrameLoop.After(dueTime.TotalSeconds, act));
        }

        /// <summary>Passes each value and the completion on frameCount frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Delayed(source, act => FrameLoop.AfterFrames(frameCount, act));
        }

        static IObservable<T> Delayed<T>(IObservable<T> source, Func<Action, IDisposable> later)
        {
            return Make<T>(o =>
            {
                var pending = new CompositeDisposable();
                var sub = source.Subscribe(v => pending.Add(later(() => o.OnNext(v))), o.OnError, () => pending.Add(later(o.OnCompleted)));
                return Both(sub, pending);
            });
        }

        /// <summary>Subscribes to the source at the engine loop (the main thread) of this frame.</summary>
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source)
        {
            return Make<T>(o =>
            {
                var inner = new SerialDisposable();
                return Both(FrameLoop.AfterFrames(0, () => inner.Disposable = source.Subscribe(o)), inner);
            });
        }

        /// <summary>On an error of type TException, calls onError and completes; other errors pass on.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> onError) where TException : Exception
        {
            return Make<T>(o => source.Subscribe(o.OnNext, e =>
            {
                if (e is TException te) { onError(te); o.OnCompleted(); }
                else o.OnError(e);
            }, o.OnCompleted));
        }
    }
}
