// Stand-in for DOTween's eases (DG.Tweening.Ease, DG.Tweening.Core.Easing): the usual ease curves.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        private const float BackOvershoot = 1.70158f;

        /// <summary>The eased position for a time position t from 0 to 1; 0 and 1 map to 0 and 1.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0)
            {
                return 0;
            }
            if (t >= 1)
            {
                return 1;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad:
                    return In(t, 2);
                case Ease.OutQuad:
                case Ease.Unset:
                    return Out(t, 2);
                case Ease.InOutQuad:
                    return InOut(t, 2);
                case Ease.InCubic:
                    return In(t, 3);
                case Ease.OutCubic:
                    return Out(t, 3);
                case Ease.InOutCubic:
                    return InOut(t, 3);
                case Ease.InQuart:
                    return In(t, 4);
                case Ease.OutQuart:
                    return Out(t, 4);
                case Ease.InOutQuart:
                    return InOut(t, 4);
                case Ease.InQuint:
                    return In(t, 5);
                case Ease.OutQuint:
                    return Out(t, 5);
                case Ease.InOutQuint:
                    return InOut(t, 5);
                case Ease.InExpo:
                    return (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo:
                    return 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc:
                    return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2
                        : ((float)Math.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1) / 2;
                case Ease.InElastic:
                    return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3)));
                case Ease.OutElastic:
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3))) + 1;
                case Ease.InOutElastic:
                    return t < 0.5f
                        ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5))) / 2
                        : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5))) / 2 + 1;
                case Ease.InBack:
                    return (BackOvershoot + 1) * t * t * t - BackOvershoot * t * t;
                case Ease.OutBack:
                    return 1 + (BackOvershoot + 1) * (t - 1) * (t - 1) * (t - 1) + BackOvershoot * (t - 1) * (t - 1);
                case Ease.InOutBack:
                {
                    const float s = BackOvershoot * 1.525f;
                    return t < 0.5f
                        ? 2 * t * 2 * t * ((s + 1) * 2 * t - s) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) + 2) / 2;
                }
                case Ease.InBounce:
                    return 1 - OutBounce(1 - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default:
                    return t;
            }
        }

        private static float In(float t, int power) => (float)Math.Pow(t, power);

        private static float Out(float t, int power) => 1 - (float)Math.Pow(1 - t, power);

        private static float InOut(float t, int power) =>
            t < 0.5f ? (float)Math.Pow(2, power - 1) * (float)Math.Pow(t, power) : 1 - (float)Math.Pow(2 - 2 * t, power) / 2;

        private static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1 / d)
            {
                return n * t * t;
            }
            if (t < 2 / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
