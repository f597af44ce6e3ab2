// Replacement for UniRx's core: Unit, subjects, observers, disposables, MessageBroker and the
// Subscribe extensions, over System.IObservable<T>/IObserver<T>.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
    }

    /// <summary>An observer made of three delegates; a missing onError rethrows.</summary>
    sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> next; readonly Action<Exception> error; readonly Action completed;
        public ActionObserver(Action<T> next, Action<Exception> error, Action completed) { this.next = next; this.error = error; this.completed = completed; }
        public void OnNext(T value) { next?.Invoke(value); }
        public void OnError(Exception e) { if (error == null) throw e; error(e); }
        public void OnCompleted() { completed?.Invoke(); }
    }

    /// <summary>An observable whose Subscribe runs the given function; it stops passing events
    /// once the subscription is disposed or a terminal event went through.</summary>
    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var gate = new GateObserver<T>(observer);
            gate.Inner.Disposable = subscribe(gate) ?? Disposable.Empty;
            if (gate.Stopped) gate.Inner.Dispose();
            return gate;
        }
    }

    sealed class GateObserver<T> : IObserver<T>, IDisposable
    {
        readonly IObserver<T> target;
        public readonly SerialDisposable Inner = new SerialDisposable();
        public bool Stopped;
        public GateObserver(IObserver<T> target) { this.target = target; }
        public void OnNext(T value) { if (!Stopped) target.OnNext(value); }
        public void OnError(Exception e) { if (Stopped) return; Stopped = true; Inner.Dispose(); target.OnError(e); }
        public void OnCompleted() { if (Stopped) return; Stopped = true; Inner.Dispose(); target.OnCompleted(); }
        public void Dispose() { Stopped = true; Inner.Dispose(); }
    }

    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    public class Subject<T> : ISubject<T>, IDisposable
    {
        /// <summary>
        /// No lock guards this observer list, unlike UniRx's Subject, which locks while observers
        /// are added, removed or notified.
        /// </summary>
        protected readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        protected Exception error;
        protected bool stopped;

        public virtual void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }
        public void OnError(Exception e)
        {
            if (stopped) return;
            stopped = true; error = e;
            var all = observers.ToArray(); observers.Clear();
            foreach (var o in all) o.OnError(e);
        }
        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var all = observers.ToArray(); observers.Clear();
            foreach (var o in all) o.OnCompleted();
        }
        public virtual IDisposable Subscribe(IObserver<T> observer)
        {
            // After Dispose, a new observer here just gets OnCompleted and later OnNext calls are
            // silently dropped, while UniRx's Subject throws ObjectDisposedException from
            // Subscribe and OnNext once disposed.
            if (stopped) { Terminate(observer); return Disposable.Empty; }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }
        /// <summary>Drops every observer; later values go nowhere.</summary>
        public void Dispose() { stopped = true; observers.Clear(); }
        protected void Terminate(IObserver<T> observer) { if (error != null) observer.OnError(error); else observer.OnCompleted(); }
    }

    /// <summary>A subject that keeps the last bufferSize values and replays them to each new observer.</summary>
    public class ReplaySubject<T> : Subject<T>
    {
        readonly int bufferSize;
        readonly Queue<T> buffer = new Queue<T>();
        public ReplaySubject() : this(int.MaxValue) { }
        public ReplaySubject(int bufferSize) { this.bufferSize = bufferSize; }
        public override void OnNext(T value)
        {
            if (stopped) return;
            buffer.Enqueue(value);
            while (buffer.Count > bufferSize) buffer.Dequeue();
            base.OnNext(value);
        }
        public override IDisposable Subscribe(IObserver<T> observer)
        {
            foreach (var v in buffer.ToArray()) observer.OnNext(v);
            return base.Subscribe(observer);
        }
    }

    public static class Disposable
    {
        sealed class ActionDisposable : IDisposable
        {
            Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose() { var a = action; action = null; a?.Invoke(); }
        }
        public static readonly IDisposable Empty = new ActionDisposable(null);
        public static IDisposable Create(Action dispose) { return new ActionDisposable(dispose); }
    }

    /// <summary>Holds one disposable at a time: setting a new one disposes the old one.</summary>
    public class SerialDisposable : IDisposable
    {
        IDisposable current;
        public bool IsDisposed { get; private set; }
        public IDisposable Disposable
        {
            get { return current; }
            set
            {
                if (IsDisposed) { value?.Dispose(); return; }
                var old = current; current = value; old?.Dispose();
            }
        }
        public void Dispose() { if (IsDisposed) return; IsDisposed = true; var old = current; current = null; old?.Dispose(); }
    }

    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// A null item is stored here without a check and fails only when Dispose reaches it,
        /// whereas UniRx's CompositeDisposable.Add throws ArgumentNullException at once.
        /// </summary>
        public void Add(IDisposable item) { if (IsDisposed) item.Dispose(); else items.Add(item); }
        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            foreach (var d in items.ToArray()) d.Dispose();
            items.Clear();
        }
    }

    /// <summary>An in-process message hub: Publish sends to every Receive of that message type.</summary>
    public class MessageBroker
    {
        public static readonly MessageBroker Default = new MessageBroker();
        readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            if (subjects.TryGetValue(typeof(T), out var s)) ((Subject<T>)s).OnNext(message);
        }
        public IObservable<T> Receive<T>()
        {
            if (!subjects.TryGetValue(typeof(T), out var s)) subjects[typeof(T)] = s = new Subject<T>();
            return (Subject<T>)s;
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, null, null));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, onError, null));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, null, onCompleted));
        }
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, onError, onCompleted));
        }
    }
}
