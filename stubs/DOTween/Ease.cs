// Stand-in for DOTween's Ease and LoopType enums (DG.Tweening), with the easing curves the game names.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InQuad, OutQuad, InCubic, OutCubic, InOutSine,
        InExpo, OutExpo, OutQuint, InOutQuint, OutElastic
    }

    public enum LoopType { Restart, Yoyo }

    internal static class EaseCurve
    {
        // Maps linear progress t in [0, 1] onto the eased progress (elastic overshoots 1).
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            double x = t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return (float)(x * x);
                case Ease.InCubic: return (float)(x * x * x);
                case Ease.OutCubic: return (float)(1 - Math.Pow(1 - x, 3));
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
                case Ease.InExpo: return (float)Math.Pow(2, 10 * x - 10);
                case Ease.OutExpo: return (float)(1 - Math.Pow(2, -10 * x));
                case Ease.OutQuint: return (float)(1 - Math.Pow(1 - x, 5));
                case Ease.InOutQuint:
                    return (float)(x < 0.5 ? 16 * Math.Pow(x, 5) : 1 - Math.Pow(-2 * x + 2, 5) / 2);
                case Ease.OutElastic:
                    return (float)(Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default: return (float)(1 - (1 - x) * (1 - x)); // Unset and OutQuad: DOTween's default
            }
        }
    }
}
