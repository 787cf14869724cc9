// Stand-in for DOTween's API (DG.Tweening): DOTween, DOVirtual, the shortcut extensions and the tween settings/controls that src calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// DOTween.To here takes only Vector2 getters and setters, unlike DOTween, which also has
        /// overloads for float, Vector3, Color and other value types.
        /// </summary>
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(getter, setter, endValue, duration, Lerp.V2, null);
        }
    }

    public static class DOVirtual
    {
        // A tween of `delay` seconds that calls back once at its end (unscaled time unless ignoreTimeScale is false).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay);
            s.onStepComplete = callback;
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, Lerp.V3(snapping), target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp.V3(snapping), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, Vector3.one * endValue, duration, Lerp.V3(false), target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration, Color.Lerp, target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(() => target.alpha, a => target.alpha = a, endValue, duration, Lerp.Float, target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            return new ValueTweener<float>(() => target.fillAmount, f => target.fillAmount = f, endValue, duration, Lerp.Float, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Func<Vector2, Vector2, float, Vector2> lerp = Lerp.V2;
            if (snapping) lerp = (a, b, t) => { var v = Lerp.V2(a, b, t); return new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)); };
            return new ValueTweener<Vector2>(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, lerp, target);
        }
    }

    public static class TweenSettingsExtensions
    {
        // Puts t after everything in the sequence so far.
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.duration, t);
            return s;
        }

        // Runs t alongside the tween added last.
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.lastInsertTime, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.lastInsertTime = s.duration;
            s.duration += Math.Max(0f, interval);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.isKilled && t.owner == null) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && !t.isKilled && t.owner == null) t.isPlaying = false;
            return t;
        }

        // Stops the tween; with complete, first jumps to its end values and calls OnComplete. Nested tweens are controlled by their sequence.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.isKilled || t.owner != null) return;
            if (complete) t.Goto(t.duration);
            t.isKilled = true;
        }
    }

    internal static class Lerp
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 V2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Func<Vector3, Vector3, float, Vector3> V3(bool snapping)
        {
            return (a, b, t) =>
            {
                var v = new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
                return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
            };
        }
    }
}
