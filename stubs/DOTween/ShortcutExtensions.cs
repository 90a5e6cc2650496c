// Stand-in for DOTween's shortcut extensions (DG.Tweening): tweens on Unity components and materials, targeted at them.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
            => DOTween.Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

        private static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
            => DOTween.Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Float(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);

        /// <summary>
        /// Unlike DOTween, whose DOMove, DOMoveY, DOLocalMoveY, DOAnchorPos and DOAnchorPosX take
        /// an optional snapping flag, these stub versions have none and never round to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => Float(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, t) => a + (b - a) * t);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => Float(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOColor(this Text target, Color endValue, float duration)
            => DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration, (a, b, t) => a + (b - a) * t);

        /// <summary>
        /// Reads and writes the named property with no check. DOTween instead returns null and
        /// tweens nothing when the material lacks that property.
        /// </summary>
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
            => Float(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);

        // Jumps the camera to about vibrato * duration random offsets around its start position,
        // each turned roughly opposite the last (within randomness degrees); back at the start at the end.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato,
            float randomness, bool fadeOut)
        {
            Transform tr = target.transform;
            Vector3 start = Vector3.zero, offset = Vector3.zero;
            int shakes = Math.Max(1, (int)Math.Round(vibrato * duration));
            int segment = -1;
            float angle = 0f;
            var tween = new Tweener(target, duration) { ease = Ease.Linear };
            tween.begin = () =>
            {
                start = tr.position;
                angle = UnityEngine.Random.Range(0f, 360f);
            };
            tween.apply = t =>
            {
                if (t >= 1f || t <= 0f) { tr.position = start; return; }
                int s = (int)(t * shakes);
                if (s != segment)
                {
                    segment = s;
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                    float power = strength * (fadeOut ? 1f - t : 1f);
                    double rad = angle * Math.PI / 180.0;
                    offset = new Vector3((float)Math.Cos(rad) * power, (float)Math.Sin(rad) * power, 0f);
                }
                tr.position = start + offset;
            };
            return tween;
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTweensOf(target, complete);

        public static int DOKill(this Material target, bool complete = false) => DOTween.KillTweensOf(target, complete);
    }
}
