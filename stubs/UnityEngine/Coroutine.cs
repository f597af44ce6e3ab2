// Stand-in for the engine's coroutines and yield instructions, stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        List<Coroutine> waiters;
        internal IEnumerator Root { get; }
        internal string MethodName { get; }
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            MethodName = routine?.GetType().Name is string n && n.StartsWith("<") ? n.Substring(1, Math.Max(0, n.IndexOf('>') - 1)) : null;
            if (routine != null) stack.Push(routine);
            else Done = true;
        }

        internal void Stop()
        {
            Done = true;
            owner.coroutines.Remove(this);
        }

        bool Waiting(bool endOfFrame)
        {
            switch (waitingOn)
            {
                case null: return false;
                case WaitForEndOfFrame _: return !endOfFrame;
                case WaitForSeconds _: return Time.time < resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup < resumeAt;
                case Coroutine co: return !co.Done;
                case CustomYieldInstruction c: return c.keepWaiting;
                case AsyncOperation op: return !op.isDone;
                // WaitForFixedUpdate ends up here, so it resumes like a yield of null, whereas
                // Unity resumes it after the next physics step.
                default: return false;
            }
        }

        /// <summary>Runs the routine until its next yield that must wait, or its end.</summary>
        internal void Step(bool endOfFrame = false)
        {
            if (Done || Waiting(endOfFrame)) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (Done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = y;
                if (y is Coroutine co && !co.Done) (co.waiters ?? (co.waiters = new List<Coroutine>())).Add(this);
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) resumeAt = Time.realtimeSinceStartup + r.waitTime;
                return;
            }
            Stop();
            // As in the engine, a routine that waits on this one goes on in the same frame.
            if (waiters != null) foreach (var parent in waiters) parent.Step();
        }

        internal bool WaitsForEndOfFrame { get { return waitingOn is WaitForEndOfFrame; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        readonly float until;
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only ever 0 or 1, while Unity reports values in between and holds at
        /// 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
