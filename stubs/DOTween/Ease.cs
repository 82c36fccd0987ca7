// Stand-in for DOTween's enums (Ease, LoopType, RotateMode), the TweenCallback delegate and its ease functions (Penner's formulas).
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Unlike DOTween's Ease, this enum has no Flash, InFlash, OutFlash or InOutFlash members and
    /// no internal values, so code using those does not compile against this stub.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// DOTween also defines WorldAxisAdd and LocalAxisAdd; this stub has only the two shortest-path
    /// modes.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    internal static class EaseManager
    {
        const float Overshoot = 1.70158f; // DOTween's default overshoot/amplitude; period 0 means the default period
        const double TwoPi = Math.PI * 2, HalfPi = Math.PI / 2;

        // Eased fraction (0..1, may overshoot) of a tween at time t of duration d.
        internal static float Evaluate(Ease ease, float time, float duration)
        {
            if (duration <= 0) return 1;
            // DOTween's evaluator also takes a custom ease, an overshoot and a period; here every
            // curve uses the fixed default overshoot and the default elastic periods.
            double t = Math.Clamp(time / duration, 0, 1), s = Overshoot;
            switch (ease)
            {
                case Ease.Linear: return (float)t;
                case Ease.InSine: return (float)(1 - Math.Cos(t * HalfPi));
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
                case Ease.InQuad: return (float)(t * t);
                case Ease.Unset:
                case Ease.OutQuad: return (float)(-t * (t - 2));
                case Ease.InOutQuad: return (float)(t < 0.5 ? 2 * t * t : -0.5 * ((2 * t - 1) * (2 * t - 3) - 1));
                case Ease.InCubic: return (float)Math.Pow(t, 3);
                case Ease.OutCubic: return (float)(Math.Pow(t - 1, 3) + 1);
                case Ease.InOutCubic: return (float)(t < 0.5 ? 4 * Math.Pow(t, 3) : 0.5 * (Math.Pow(2 * t - 2, 3) + 2));
                case Ease.InQuart: return (float)Math.Pow(t, 4);
                case Ease.OutQuart: return (float)(1 - Math.Pow(t - 1, 4));
                case Ease.InOutQuart: return (float)(t < 0.5 ? 8 * Math.Pow(t, 4) : -0.5 * (Math.Pow(2 * t - 2, 4) - 2));
                case Ease.InQuint: return (float)Math.Pow(t, 5);
                case Ease.OutQuint: return (float)(Math.Pow(t - 1, 5) + 1);
                case Ease.InOutQuint: return (float)(t < 0.5 ? 16 * Math.Pow(t, 5) : 0.5 * (Math.Pow(2 * t - 2, 5) + 2));
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : (float)(1 - Math.Pow(2, -10 * t));
                case Ease.InOutExpo:
                    if (t == 0 || t == 1) return (float)t;
                    return (float)(t < 0.5 ? 0.5 * Math.Pow(2, 10 * (2 * t - 1)) : 0.5 * (2 - Math.Pow(2, -10 * (2 * t - 1))));
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return (float)(t < 0.5 ? -0.5 * (Math.Sqrt(1 - 4 * t * t) - 1) : 0.5 * (Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1));
                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic: return (float)Elastic(ease, t);
                case Ease.InBack: return (float)(t * t * ((s + 1) * t - s));
                case Ease.OutBack: t -= 1; return (float)(t * t * ((s + 1) * t + s) + 1);
                case Ease.InOutBack:
                    s *= 1.525;
                    if (t < 0.5) { t *= 2; return (float)(0.5 * (t * t * ((s + 1) * t - s))); }
                    t = 2 * t - 2; return (float)(0.5 * (t * t * ((s + 1) * t + s) + 2));
                case Ease.InBounce: return (float)(1 - OutBounce(1 - t));
                case Ease.OutBounce: return (float)OutBounce(t);
                case Ease.InOutBounce: return (float)(t < 0.5 ? (1 - OutBounce(1 - 2 * t)) * 0.5 : OutBounce(2 * t - 1) * 0.5 + 0.5);
                // An out-of-range Ease value gives a linear curve here, whereas DOTween falls back
                // to OutQuad.
                default: return (float)t;
            }
        }

        static double OutBounce(double t)
        {
            if (t < 1 / 2.75) return 7.5625 * t * t;
            if (t < 2 / 2.75) { t -= 1.5 / 2.75; return 7.5625 * t * t + 0.75; }
            if (t < 2.5 / 2.75) { t -= 2.25 / 2.75; return 7.5625 * t * t + 0.9375; }
            t -= 2.625 / 2.75; return 7.5625 * t * t + 0.984375;
        }

        // Elastic eases on a normalised duration; amplitude is DOTween's default overshoot (>= 1).
        static double Elastic(Ease ease, double t)
        {
            if (t == 0 || t == 1) return t;
            double amp = Overshoot, period = ease == Ease.InOutElastic ? 0.45 : 0.3;
            double s = period / TwoPi * Math.Asin(1 / amp);
            if (ease == Ease.InElastic) { t -= 1; return -(amp * Math.Pow(2, 10 * t) * Math.Sin((t - s) * TwoPi / period)); }
            if (ease == Ease.OutElastic) return amp * Math.Pow(2, -10 * t) * Math.Sin((t - s) * TwoPi / period) + 1;
            t = t * 2 - 1;
            if (t < 0) return -0.5 * (amp * Math.Pow(2, 10 * t) * Math.Sin((t - s) * TwoPi / period));
            return amp * Math.Pow(2, -10 * t) * Math.Sin((t - s) * TwoPi / period) * 0.5 + 1;
        }
    }
}
