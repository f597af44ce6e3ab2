// Replacement for DOTween's shortcut extension methods on Transform and RectTransform
// (DOMove, DOLocalMove, DOScale, DORotate, DOAnchorPos and their one-axis forms, DOKill).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v; }
        static Tweener Move(Transform t, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float duration, bool snapping)
        {
            return Tweener.Make(t, get, v => set(Snap(v, snapping)), end, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Move(t, () => t.position, v => t.position = new Vector3(v.x, t.position.y, t.position.z), new Vector3(endValue, 0, 0), duration, snapping);
        }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Move(t, () => t.position, v => t.position = new Vector3(t.position.x, v.y, t.position.z), new Vector3(0, endValue, 0), duration, snapping);
        }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Move(t, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z), new Vector3(0, endValue, 0), duration, snapping);
        }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Move(t, () => t.localScale, v => t.localScale = v, endValue, duration, false);
        }

        /// <summary>Fast turns to the end rotation; LocalAxisAdd turns by endValue degrees about the local axes, whole turns included.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                var start = Quaternion.identity;
                return Tweener.Make(t, () => { start = t.rotation; return Vector3.zero; }, v => t.rotation = start * Quaternion.Euler(v), endValue, duration, Vector3.LerpUnclamped);
            }
            // In this stub, every mode other than LocalAxisAdd takes this Fast path, including
            // FastBeyond360 and WorldAxisAdd. DOTween is different: FastBeyond360 turns past 360
            // degrees, and WorldAxisAdd adds the rotation about the world axes.
            return Tweener.Make(t, () => t.rotation, q => t.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.Lerp);
        }

        /// <summary>Kills the live tweens of this component; with complete each first jumps to its end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = DOTween.active.FindAll(one => ReferenceEquals(one.target, target));
            foreach (var one in tweens) one.Kill(complete);
            return tweens.Count;
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return Move(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, snapping);
        }
    }
}
