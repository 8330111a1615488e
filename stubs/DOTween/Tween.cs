// Stand-in for DOTween's tween core (Tween, Tweener, the settings chain, DOTween.To and KillAll): tweens advance in the stand-in engine's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only a few of DOTween's eases exist here; it defines many more.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InCubic,
        OutQuad,
        InOutCubic,
        OutSine,
        InOutSine,
        OutExpo,
        InOutExpo,
        OutBack,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    /// <summary>
    /// DOTween's Tween exposes public fields such as id, target and timeScale, while this one keeps
    /// its state internal and has no time scale.
    /// </summary>
    public abstract class Tween
    {
        const float Epsilon = 1e-4f;

        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.Unset;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal bool autoKill = true;
        internal bool playing = true;
        internal bool backwards;
        internal bool started;
        internal bool complete;
        internal bool killed;
        internal float position;
        internal float delayLeft;
        internal readonly int createdFrame = Time.frameCount;

        // Reads the start value, when the tween starts after its delay.
        internal Action begin;
        // Writes the value for an eased progress; Incremental loops add whole loops to it.
        internal Action<float> apply;
        // From: the given value becomes the start and the current value the end.
        internal Action<float, bool> from;

        float Total => loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);

        internal void Step(float dt)
        {
            if (killed || !playing || createdFrame == Time.frameCount) return;
            if (target is UnityEngine.Object unityTarget && unityTarget == null)
            {
                killed = true;
                return;
            }
            if (delayLeft > Epsilon)
            {
                delayLeft -= dt;
                if (delayLeft > Epsilon) return;
                dt = -delayLeft;
                delayLeft = 0;
            }
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            if (backwards)
            {
                position = Math.Max(0f, position - dt);
                Goto(position);
                if (position <= Epsilon) playing = false;
                return;
            }
            position += dt;
            if (position + Epsilon < Total)
            {
                Goto(position);
                return;
            }
            position = Total;
            Goto(position);
            complete = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill) Kill();
        }

        internal void Goto(float pos)
        {
            int loop;
            float t;
            if (duration <= 0f || pos >= Total)
            {
                loop = Math.Max(loops, 1) - 1;
                t = pos <= 0f && duration > 0f ? 0f : 1f;
            }
            else
            {
                loop = (int)Math.Floor(pos / duration);
                t = (pos - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            float eased = Easing.Evaluate(ease, t);
            apply?.Invoke(loopType == LoopType.Incremental ? eased + loop : eased);
        }

        internal void Kill()
        {
            if (killed) return;
            killed = true;
            playing = false;
            onKill?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        // A tween over one value read and written through a getter and a setter.
        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            T end = endValue;
            bool startGiven = false;
            Tweener tweener = new Tweener(target, duration);
            tweener.begin = () =>
            {
                if (!startGiven) start = getter();
            };
            tweener.apply = p => setter(lerp(start, end, p));
            tweener.from = (value, setNow) =>
            {
                if (!((object)value is T fromValue)) throw new NotSupportedException("From takes a value of the tweened type");
                end = getter();
                start = fromValue;
                startGiven = true;
                if (setNow) setter(start);
            };
            return tweener;
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            t.delayLeft = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        /// <summary>
        /// isRelative is ignored here, so the value is always taken as absolute, unlike DOTween,
        /// which can take the from-value relative to the current one.
        /// </summary>
        public static Tweener From(this Tweener t, float fromValue, bool setImmediately = true, bool isRelative = false)
        {
            t.from(fromValue, setImmediately);
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => !t.killed && t.playing;

        /// <summary>
        /// DOTween returns a YieldInstruction here; this stub gives a CustomYieldInstruction that
        /// waits until the tween is killed or complete.
        /// </summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenCompletion(t);

        sealed class TweenCompletion : CustomYieldInstruction
        {
            readonly Tween tween;

            public TweenCompletion(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting => !tween.killed && !tween.complete;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Only float and Color overloads of To exist here, while DOTween has them for many more
        /// types, such as int and Vector3.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Tweener.Lerp);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Color.LerpUnclamped);

        public static int KillAll() => Kill(t => true);

        internal static int Kill(Func<Tween, bool> match)
        {
            List<Tween> killing = tweens.Where(t => !t.killed && match(t)).ToList();
            foreach (Tween t in killing) t.Kill();
            return killing.Count;
        }

        internal static void Step(float dt)
        {
            foreach (Tween t in tweens.ToArray()) t.Step(dt);
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear() => tweens.Clear();
    }

    static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.OutBack:
                    const float c1 = 1.70158f;
                    return 1f + (c1 + 1f) * (float)Math.Pow(t - 1f, 3) + c1 * (float)Math.Pow(t - 1f, 2);
                case Ease.OutBounce: return OutBounce(t);
                default: return -t * (t - 2f);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}
