// Replacement for UniRx's reactive values: ReactiveProperty (a value that tells its observers
// the current value and every change), ReactiveCollection and ReactiveDictionary.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        /// <summary>Setting a different value notifies every observer.</summary>
        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        /// <summary>A new observer gets the current value at once, then each change.</summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var d = changed.Subscribe(observer);
            observer.OnNext(value);
            return d;
        }
        public override string ToString() { return value == null ? "null" : value.ToString(); }
    }

    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
    }

    /// <summary>A list that tells its ObserveAdd observers about each added item.</summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        Subject<CollectionAddEvent<T>> added;
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added?.OnNext(new CollectionAddEvent<T>(index, item));
        }
        public IObservable<CollectionAddEvent<T>> ObserveAdd() { return added ?? (added = new Subject<CollectionAddEvent<T>>()); }
    }

    /// <summary>The game only reads and writes this one as a dictionary; nothing observes it.</summary>
    public class ReactiveDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
}
