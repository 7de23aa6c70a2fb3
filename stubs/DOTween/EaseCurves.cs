// Stand-in for DOTween's ease equations: maps a tween's time ratio (0..1) to its value ratio for each Ease.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// The ease shapes use fixed constants: Back's overshoot, the number of flashes and the elastic
    /// swing cannot be changed per tween, whereas DOTween takes them from the overshoot or
    /// amplitude and period given to SetEase.
    /// </summary>
    internal static class EaseCurves
    {
        private const float BackOvershoot = 1.70158f;
        private const int FlashCount = 2;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.InOutCubic:
                    if (t < 0.5f) return 4f * t * t * t;
                    float u = 2f - 2f * t;
                    return 1f - u * u * u / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutBack:
                    float b = t - 1f;
                    return 1f + (BackOvershoot + 1f) * b * b * b + BackOvershoot * b * b;
                case Ease.OutBounce: return OutBounce(t);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.InFlash: return Flash(t * t, t);
                case Ease.OutFlash: return Flash(t * (2f - t), t);
                default: return t;
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        // Flashes: the value follows the envelope but drops back towards the start FlashCount times,
        // less and less, and ends on the end value.
        private static float Flash(float envelope, float t)
        {
            float dip = 0.5f * (1f - (float)Math.Cos(2 * Math.PI * FlashCount * t));
            return envelope * (1f - 0.5f * dip * (1f - t));
        }
    }
}
