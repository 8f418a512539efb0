// Stand-in for DOTween's DG.Tweening core (Tween, Tweener, TweenCallback, Ease, the DOGetter/
// DOSetter delegates, DOTween.ToAlpha, TweenSettingsExtensions): a tween waits its delay, takes its start
// value, moves linearly (the ease is not shaped) to its end value over its duration of simulated
// time, then fires OnComplete. Tweens run from the hidden StandInRunner; one whose target was destroyed
// is dropped without completing.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InBack, OutBack, OutElastic, OutBounce }

    public abstract class Tween
    {
        internal float delay;
        internal bool relative;
        internal TweenCallback onComplete;
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value of type T between the start value (read when the delay is over) and the end value.
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly float duration;
        private T start, end;
        private float elapsed;
        private bool started;

        internal TweenerCore(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            StandInRunner.Add(Advance);
        }

        private bool Advance()
        {
            if (!ReferenceEquals(target, null) && target == null) return true;
            elapsed += Time.deltaTime;
            if (elapsed < delay) return false;
            if (!started)
            {
                started = true;
                start = getter();
                if (relative) end = add(start, end);
            }
            float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            setter(lerp(start, end, t));
            if (t < 1f) return false;
            if (onComplete != null) onComplete();
            return true;
        }
    }

    public static class DOTween
    {
        // Fades the alpha of the color read by getter and written by setter.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(null, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); },
                endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
