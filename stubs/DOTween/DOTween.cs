// Stand-in for DOTween (DG.Tweening): a small replacement that really tweens on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;

        private static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        // Builds a tween whose start value is read from the getter when it starts.
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tween = new Tweener(target, duration);
            tween.begin = () => start = getter();
            tween.apply = t => setter(lerp(start, endValue, t));
            return tween;
        }

        internal static void Add(Tween tween) => tweens.Add(tween);

        // Live tweens whose target is the given object, as a snapshot.
        internal static List<Tween> TweensOf(object target)
            => tweens.FindAll(t => !t.done && ReferenceEquals(t.target, target));

        internal static int KillTweensOf(object target, bool complete)
        {
            List<Tween> found = TweensOf(target);
            foreach (Tween t in found) t.Kill(complete);
            return found.Count;
        }

        // Advances every live tween by one engine frame; tweens made meanwhile start next frame.
        internal static void Step()
        {
            foreach (Tween t in tweens.ToArray()) t.Step();
            tweens.RemoveAll(t => t.done);
        }

        // Forgets all tweens (between tests).
        internal static void Clear()
        {
            foreach (Tween t in tweens) t.done = true;
            tweens.Clear();
            defaultTimeScaleIndependent = false;
        }
    }
}
