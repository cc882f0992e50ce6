// Stand-in for DOTween's ease evaluation (DG.Tweening): the standard easing equations, curves and custom functions.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Turns elapsed time into eased progress: 0 at the start, 1 at the end (Back, Elastic and custom eases may pass
    /// outside 0..1 on the way). The equations are the usual Penner forms on normalised time.
    /// </summary>
    internal static class EaseManager
    {
        const double HalfPi = Math.PI * 0.5;
        const double TwoPi = Math.PI * 2.0;

        internal static float Evaluate(Ease ease, EaseFunction customEase, AnimationCurve curve, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (customEase != null)
            {
                return customEase(time, duration, overshootOrAmplitude, period);
            }
            if (duration <= 0f)
            {
                return 1f;
            }
            if (curve != null)
            {
                // The curve is sampled at time / duration, so its keys are taken to span 0 to 1;
                // DOTween instead scales that fraction by the time of the curve's last key.
                return curve.Evaluate(time / duration);
            }
            double t = Math.Min(Math.Max(time / (double)duration, 0.0), 1.0);
            return (float)Evaluate(ease, t, duration, overshootOrAmplitude, period);
        }

        static double Evaluate(Ease ease, double t, float duration, double s, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1.0 - Math.Cos(t * HalfPi);
                case Ease.OutSine: return Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5 * (Math.Cos(Math.PI * t) - 1.0);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1.0 - (1.0 - t) * (1.0 - t);
                case Ease.InOutQuad: return InOutPower(t, 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1.0 - Math.Pow(1.0 - t, 3);
                case Ease.InOutCubic: return InOutPower(t, 3);
                case Ease.InQuart: return Math.Pow(t, 4);
                case Ease.OutQuart: return 1.0 - Math.Pow(1.0 - t, 4);
                case Ease.InOutQuart: return InOutPower(t, 4);
                case Ease.InQuint: return Math.Pow(t, 5);
                case Ease.OutQuint: return 1.0 - Math.Pow(1.0 - t, 5);
                case Ease.InOutQuint: return InOutPower(t, 5);
                case Ease.InExpo: return t <= 0.0 ? 0.0 : Math.Pow(2.0, 10.0 * (t - 1.0));
                case Ease.OutExpo: return t >= 1.0 ? 1.0 : 1.0 - Math.Pow(2.0, -10.0 * t);
                case Ease.InOutExpo:
                    if (t <= 0.0) return 0.0;
                    if (t >= 1.0) return 1.0;
                    return t < 0.5 ? 0.5 * Math.Pow(2.0, 20.0 * t - 10.0) : 1.0 - 0.5 * Math.Pow(2.0, -20.0 * t + 10.0);
                case Ease.InCirc: return 1.0 - Math.Sqrt(1.0 - t * t);
                case Ease.OutCirc: return Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
                case Ease.InOutCirc:
                    return t < 0.5
                        ? 0.5 * (1.0 - Math.Sqrt(1.0 - 4.0 * t * t))
                        : 0.5 * (Math.Sqrt(1.0 - (2.0 * t - 2.0) * (2.0 * t - 2.0)) + 1.0);
                case Ease.InElastic: return InElastic(t, s, ElasticPeriod(period, duration, 0.3));
                case Ease.OutElastic: return OutElastic(t, s, ElasticPeriod(period, duration, 0.3));
                case Ease.InOutElastic:
                {
                    double p = ElasticPeriod(period, duration, 0.45);
                    return t < 0.5 ? 0.5 * InElastic(t * 2.0, s, p) : 0.5 * OutElastic(t * 2.0 - 1.0, s, p) + 0.5;
                }
                case Ease.InBack: return t * t * ((s + 1.0) * t - s);
                case Ease.OutBack:
                {
                    double u = t - 1.0;
                    return u * u * ((s + 1.0) * u + s) + 1.0;
                }
                case Ease.InOutBack:
                {
                    double s2 = s * 1.525;
                    double u = t * 2.0;
                    if (u < 1.0) return 0.5 * (u * u * ((s2 + 1.0) * u - s2));
                    u -= 2.0;
                    return 0.5 * (u * u * ((s2 + 1.0) * u + s2) + 2.0);
                }
                case Ease.InBounce: return 1.0 - OutBounce(1.0 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5 ? 0.5 * (1.0 - OutBounce(1.0 - 2.0 * t)) : 0.5 * OutBounce(2.0 * t - 1.0) + 0.5;
                // The period argument is not passed to the Flash eases in this stub, unlike
                // DOTween, where it sets how the flash strength changes over the tween.
                case Ease.Flash: return Flash(t, s);
                case Ease.InFlash: return Flash(t * t, s);
                case Ease.OutFlash: return Flash(1.0 - (1.0 - t) * (1.0 - t), s);
                case Ease.InOutFlash: return Flash(InOutPower(t, 2), s);
                case Ease.INTERNAL_Zero: return 1.0;
                default: return t;
            }
        }

        static double InOutPower(double t, int power)
        {
            return t < 0.5 ? Math.Pow(2.0, power - 1) * Math.Pow(t, power) : 1.0 - Math.Pow(-2.0 * t + 2.0, power) * 0.5;
        }

        /// <summary>Period in normalised time; 0 means the default share of the duration.</summary>
        static double ElasticPeriod(float period, float duration, double defaultShare)
        {
            return period > 0f ? period / duration : defaultShare;
        }

        static void ElasticShape(ref double amplitude, double period, out double phase)
        {
            if (amplitude < 1.0)
            {
                amplitude = 1.0;
                phase = period / 4.0;
            }
            else
            {
                phase = period / TwoPi * Math.Asin(1.0 / amplitude);
            }
        }

        static double InElastic(double t, double amplitude, double period)
        {
            if (t <= 0.0) return 0.0;
            if (t >= 1.0) return 1.0;
            ElasticShape(ref amplitude, period, out double phase);
            double u = t - 1.0;
            return -(amplitude * Math.Pow(2.0, 10.0 * u) * Math.Sin((u - phase) * TwoPi / period));
        }

        static double OutElastic(double t, double amplitude, double period)
        {
            if (t <= 0.0) return 0.0;
            if (t >= 1.0) return 1.0;
            ElasticShape(ref amplitude, period, out double phase);
            return amplitude * Math.Pow(2.0, -10.0 * t) * Math.Sin((t - phase) * TwoPi / period) + 1.0;
        }

        static double OutBounce(double t)
        {
            const double n = 7.5625;
            const double d = 2.75;
            if (t < 1.0 / d) return n * t * t;
            if (t < 2.0 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }

        /// <summary>
        /// Flashes: goes to the end value and back once per flash (the overshoot value counts the flashes, at least
        /// one), so an odd count ends on the end value and an even count on the start value.
        /// </summary>
        static double Flash(double t, double flashes)
        {
            double count = Math.Max(1.0, Math.Round(flashes));
            double f = t * count;
            double step = Math.Floor(f);
            double frac = f - step;
            if (t >= 1.0)
            {
                return ((int)count % 2) == 1 ? 1.0 : 0.0;
            }
            return ((int)step % 2) == 0 ? frac : 1.0 - frac;
        }
    }
}
