// Stand-in for DOTween's core (DG.Tweening: Tween, Tweener, Sequence, Ease, DOTween, DOVirtual; library not served; see README "Stand-ins").
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InQuad, OutQuad, InCubic, OutCubic, InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, OutElastic, InBack, OutBack, OutBounce
    }

    /// <summary>
    /// A tween on the engine's frame clock: it waits its delay, reads its start value when it starts,
    /// runs its duration along its ease, then calls OnComplete and is killed. A tween whose target
    /// (a UnityEngine.Object) was destroyed stops silently.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, position;
        internal Ease easeType = Ease.OutQuad;
        internal bool isRelative, ignoreTimeScale, started, killed, owned;
        internal TweenCallback onComplete;

        // Ticks the tween from Engine.Updated until it is killed or a sequence takes it.
        internal void Schedule()
        {
            FrameClock.Every(() =>
            {
                if (!owned) Update(ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
                return killed || owned;
            });
        }

        void Update(float dt)
        {
            if (killed) return;
            if (target is UnityEngine.Object o && o == null)
            {
                killed = true;
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            GoTo(position + dt);
            if (position >= duration) Finish();
        }

        /// <summary>Moves to a time of the tween (clamped to its duration), starting it on the first move.</summary>
        internal void GoTo(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            position = Math.Min(Math.Max(time, 0f), duration);
            Apply(duration > 0 ? position / duration : 1f);
        }

        internal void Finish()
        {
            killed = true;
            onComplete?.Invoke();
        }

        /// <summary>Reads the start values.</summary>
        protected abstract void Startup();

        /// <summary>Sets the target for a linear time fraction (0..1); the tween applies its ease.</summary>
        protected abstract void Apply(float t);

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete)
            {
                GoTo(duration);
                Finish();
            }
            killed = true;
        }
    }

    /// <summary>Tweens one value from its start (read at startup) to its end.</summary>
    public class Tweener : Tween
    {
        // Given isRelative, reads the start value and returns the setter for an eased fraction.
        private readonly Func<bool, Action<float>> setup;
        private Action<float> setEased;

        internal Tweener(object target, float duration, Func<bool, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            Schedule();
        }

        protected override void Startup() => setEased = setup(isRelative);

        protected override void Apply(float t) => setEased(EaseCurve.Evaluate(easeType, t));

        internal static Tweener Create<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            return new Tweener(target, duration, relative =>
            {
                T start = getter();
                T end = relative ? add(start, endValue) : endValue;
                return t => setter(lerp(start, end, t));
            });
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Create(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Create(target, getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
    }

    /// <summary>A timeline of tweens it owns: Append places one after the others, Join beside the last appended.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();
        private float lastAppendAt;

        internal Sequence()
        {
            easeType = Ease.Linear;
            Schedule();
        }

        public Sequence Append(Tween t)
        {
            lastAppendAt = duration;
            return Add(t, duration);
        }

        public Sequence Join(Tween t) => Add(t, lastAppendAt);

        private Sequence Add(Tween t, float at)
        {
            t.owned = true;
            items.Add((t, at));
            duration = Math.Max(duration, at + t.delay + t.duration);
            return this;
        }

        protected override void Startup() { }

        protected override void Apply(float t)
        {
            float time = EaseCurve.Evaluate(easeType, t) * duration;
            foreach (var (tween, at) in items)
            {
                float local = time - at - tween.delay;
                if (tween.killed || (local < 0 && !tween.started)) continue;
                tween.GoTo(local);
                if (local >= tween.duration) tween.Finish();
            }
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Float(null, getter, setter, endValue, duration);
    }

    public static class DOVirtual
    {
        /// <summary>Calls <paramref name="callback"/> after <paramref name="delay"/> seconds (unscaled unless told otherwise, as in DOTween).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tweener(null, delay, relative => eased => { });
            t.easeType = Ease.Linear;
            t.ignoreTimeScale = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.isRelative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>DOTween's easing curves, for a time fraction t in 0..1.</summary>
    internal static class EaseCurve
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: t -= 1; return t * t * t * t * t + 1;
                case Ease.InOutQuint:
                    t *= 2;
                    if (t < 1) return 0.5f * t * t * t * t * t;
                    t -= 2;
                    return 0.5f * (t * t * t * t * t + 2);
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((Overshoot + 1) * t - Overshoot);
                case Ease.OutBack: t -= 1; return t * t * ((Overshoot + 1) * t + Overshoot) + 1;
                case Ease.OutElastic:
                {
                    if (t == 0 || t == 1) return t;
                    const double period = 0.3;
                    double s0 = period / (2 * Math.PI) * Math.Asin(1 / Overshoot);
                    return (float)(Overshoot * Math.Pow(2, -10 * t) * Math.Sin((t - s0) * 2 * Math.PI / period) + 1);
                }
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2); // OutQuad, DOTween's default
            }
        }
    }
}
