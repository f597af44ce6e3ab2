// Replacement for UniRx's UI and event bridges: Button clicks, Toggle and ScrollRect changes,
// UnityEvent.AsObservable, and ObservableEventTrigger (drag events as observables).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return new AnonymousObservable<Unit>(o =>
            {
                UnityAction call = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        static IObservable<T> AsObservable<T>(UnityEvent<T> unityEvent, Func<T> current)
        {
            return new AnonymousObservable<T>(o =>
            {
                UnityAction<T> call = o.OnNext;
                unityEvent.AddListener(call);
                o.OnNext(current());
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button) { return button.onClick.AsObservable(); }

        /// <summary>The current isOn at once, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return AsObservable(toggle.onValueChanged, () => toggle.isOn);
        }

        /// <summary>The current normalized position at once, then each scroll.</summary>
        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect)
        {
            return AsObservable(scrollRect.onValueChanged, () => scrollRect.normalizedPosition);
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Put on a UI object: passes the event system's end-of-drag events to its observers.</summary>
    public class ObservableEventTrigger : MonoBehaviour, IEndDragHandler
    {
        Subject<PointerEventData> endDrag;
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) { endDrag?.OnNext(eventData); }
        public IObservable<PointerEventData> OnEndDragAsObservable() { return endDrag ?? (endDrag = new Subject<PointerEventData>()); }
        void OnDestroy() { endDrag?.OnCompleted(); }
    }
}
