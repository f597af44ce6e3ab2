// Replacement for DOTween's shortcut extension methods on the engine's UI types
// (CanvasGroup.DOFade, Image.DOColor, Text.DOColor).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.alpha, a => target.alpha = a, endValue, duration, Mathf.LerpUnclamped);
        }
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            // Color.Lerp clamps the ease to 0..1, here and for Text; DOTween's colour tweens can
            // overshoot.
            return Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);
        }
        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);
        }
    }
}
