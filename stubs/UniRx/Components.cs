// Replacement for UniRx's AddTo (a subscription that ends when its game object is destroyed)
// and for the UpdateAsObservable trigger of UniRx.Triggers.
using System;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.Disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return disposable.AddTo(component == null ? null : component.gameObject);
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Disposes what was added to its game object when that object is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable Disposables = new CompositeDisposable();
        void OnDestroy() { Disposables.Dispose(); }
    }

    /// <summary>Sends a Unit at each Update of its game object; completes when it is destroyed.</summary>
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        internal readonly Subject<Unit> Updates = new Subject<Unit>();
        void Update() { Updates.OnNext(Unit.Default); }
        void OnDestroy() { Updates.OnCompleted(); }
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            var go = component.gameObject;
            return (go.GetComponent<ObservableUpdateTrigger>() ?? go.AddComponent<ObservableUpdateTrigger>()).Updates;
        }
    }
}
