// Stand-in for DOTween's core (DG.Tweening): tweens and sequences that interpolate their values over the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Unset means DOTween's default ease, OutQuad.
    public enum Ease
    {
        /// <summary>
        /// DOTween's Ease has many more values, such as the Quart, Expo, Elastic and Bounce
        /// families, while this stub has only these eleven.
        /// </summary>
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic
    }

    public abstract class ABSSequentiable
    {
    }

    public abstract class Tween : ABSSequentiable
    {
        internal float duration;
        internal float position;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isKilled;
        internal bool startupDone;
        internal Sequence owner;
        internal UnityEngine.Object target;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;

        internal Tween(float duration, Ease ease)
        {
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
            TweenManager.Add(this);
        }

        // Captures the start values (on the first update, as DOTween does).
        internal abstract void Startup();

        // Sets the values for the elapsed time pos (0..duration).
        internal abstract void Render(float pos);

        // Moves to elapsed time p; completes at the end. Returns false when the tween died because its target is gone.
        internal bool Goto(float p)
        {
            if (isKilled || isComplete) return true;
            if (!ReferenceEquals(target, null) && target == null)
            {
                isKilled = true;
                return false;
            }
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            position = Math.Min(Math.Max(p, 0f), duration);
            Render(position);
            if (isKilled || position < duration) return true;
            isComplete = true;
            onStepComplete?.Invoke();
            onComplete?.Invoke();
            return true;
        }

        internal float Eased(float pos)
        {
            return duration <= 0f || pos >= duration ? 1f : Easing.Evaluate(ease, pos / duration);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration, Ease.OutQuad)
        {
        }
    }

    // A tween of one value through a getter and a setter; the end value is set exactly at the end.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _end;
        private readonly Func<T, T, float, T> _lerp;
        private T _start;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, UnityEngine.Object target)
            : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _lerp = lerp;
            this.target = target;
        }

        internal override void Startup()
        {
            _start = _getter();
        }

        internal override void Render(float pos)
        {
            _setter(pos >= duration ? _end : _lerp(_start, _end, Eased(pos)));
        }
    }

    // A sequence owns its tweens, each at a start time; intervals are time without tweens.
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();
        internal float lastInsertTime;

        internal Sequence() : base(0f, Ease.Linear)
        {
        }

        internal void Insert(float at, Tween t)
        {
            if (t == null || t.owner != null || t.isKilled || t == this) return;
            t.owner = this;
            t.isPlaying = true;
            TweenManager.Remove(t);
            lastInsertTime = at;
            _items.Add(new KeyValuePair<float, Tween>(at, t));
            duration = Math.Max(duration, at + t.duration);
        }

        internal override void Startup()
        {
        }

        internal override void Render(float pos)
        {
            float p = ease == Ease.Linear ? pos : Eased(pos) * duration;
            foreach (var item in _items.ToArray())
            {
                if (isKilled) return;
                if (p < item.Key) continue;
                var t = item.Value;
                if (!t.Goto(p >= item.Key + t.duration ? t.duration : p - item.Key)) _items.Remove(item);
            }
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> _active = new List<Tween>();

        static TweenManager()
        {
            // Tweens here advance after LateUpdate, which is later in the frame than DOTween's
            // default, where tweens update during Update.
            EngineLoop.AfterUpdate += Update;
        }

        internal static void Add(Tween t)
        {
            _active.Add(t);
        }

        internal static void Remove(Tween t)
        {
            _active.Remove(t);
        }

        private static void Update()
        {
            foreach (var t in _active.ToArray())
            {
                if (t.isKilled || !t.isPlaying || t.owner != null) continue;
                t.Goto(t.position + (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime));
                if (t.isComplete) t.isKilled = true;
            }
            _active.RemoveAll(t => t.isKilled || t.owner != null);
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float halfPi = (float)(Math.PI / 2);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * halfPi);
                case Ease.OutSine: return (float)Math.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                default: return -t * (t - 2f);
            }
        }
    }
}
