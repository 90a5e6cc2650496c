// Stand-in for DOTween's Tween, Tweener and settings extensions (DG.Tweening): tweens that step once per engine frame.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;

        internal object target;
        internal float duration;
        internal float delayLeft;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;
        internal bool done;
        internal Action begin;          // reads the start value when the tween starts
        internal Action<float> apply;   // sets the value for an eased progress

        private readonly bool unscaled;
        private bool started;
        private double elapsed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            // Time-scale independence is fixed from the global default when the tween is made, and
            // this stub gives no per-tween way to change it.
            unscaled = DOTween.defaultTimeScaleIndependent;
            DOTween.Add(this);
        }

        public void Kill(bool complete = false)
        {
            if (done) return;
            done = true;
            if (!complete || TargetDestroyed()) return;
            Start();
            apply(EaseCurve.Evaluate(ease, FinalProgress()));
            onComplete?.Invoke();
        }

        internal bool TargetDestroyed() => target is UnityEngine.Object o && o == null;

        private void Start()
        {
            if (started) return;
            started = true;
            begin();
        }

        // Where a finished tween rests: back at the start after an even number of yoyo loops.
        private float FinalProgress() => loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f;

        internal void Step()
        {
            if (done) return;
            if (TargetDestroyed()) { done = true; return; }
            double dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (delayLeft > 0f)
            {
                delayLeft -= (float)dt;
                if (delayLeft > 1e-6f) return;
                dt = -delayLeft > 1e-6f ? -delayLeft : 0.0;
                delayLeft = 0f;
            }
            Start();
            elapsed += dt;
            if (done) return; // begin() may have killed it
            if (duration <= 0f || (loops >= 0 && elapsed >= loops * (double)duration - 1e-6))
            {
                Kill(true);
                return;
            }
            double cycles = elapsed / duration;
            int index = (int)Math.Floor(cycles);
            float t = (float)(cycles - index);
            if (loopType == LoopType.Yoyo && index % 2 == 1) t = 1f - t;
            apply(EaseCurve.Evaluate(ease, t));
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // A loop count of 0 stays 0 here, unlike DOTween, which treats 0 as 1. Step then sees
            // elapsed >= 0 on the tween's first frame and completes it at once, applying progress
            // 1 and calling onComplete.
            t.loops = loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delayLeft = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
