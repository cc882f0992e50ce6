// Stand-in for DOTween's TweenSettingsExtensions (DG.Tweening): chained settings on tweens and the sequence builders.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_Ease = ease;
                t.m_EaseCurve = null;
                t.m_CustomEase = null;
            }
            return t;
        }

        /// <summary>Eases by the curve's value over normalised time (0..1).</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_Ease = Ease.INTERNAL_Custom;
                t.m_EaseCurve = animCurve;
                t.m_CustomEase = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_Ease = Ease.INTERNAL_Custom;
                t.m_EaseCurve = null;
                t.m_CustomEase = customEase;
            }
            return t;
        }

        /// <summary>Waits <paramref name="delay"/> seconds before starting (inside a sequence: moves its place on the timeline).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.m_Active && !t.m_StartupDone && t.m_SequenceParent == null)
            {
                t.m_Delay = delay;
                t.m_DelayComplete = delay <= 0f;
            }
            return t;
        }

        /// <summary>Plays <paramref name="loops"/> times (-1: forever) in the given way.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.m_Active && !t.m_StartupDone && t.m_SequenceParent == null)
            {
                t.m_Loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
                t.m_LoopType = loopType;
            }
            return t;
        }

        /// <summary>Fires once when the tween reaches its end (not when killed).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_OnComplete = action;
            }
            return t;
        }

        /// <summary>Places <paramref name="t"/> at the current end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.m_Active && !s.m_StartupDone)
            {
                s.InsertTween(s.m_Duration, t);
            }
            return s;
        }

        /// <summary>Places <paramref name="t"/> at <paramref name="atPosition"/> seconds on the sequence's timeline.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.m_Active && !s.m_StartupDone)
            {
                s.InsertTween(atPosition, t);
            }
            return s;
        }

        /// <summary>Adds <paramref name="interval"/> seconds of nothing at the end of the sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.m_Active && !s.m_StartupDone)
            {
                s.AddInterval(interval);
            }
            return s;
        }

        /// <summary>Places <paramref name="callback"/> at the current end of the sequence.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.m_Active && !s.m_StartupDone && callback != null)
            {
                s.InsertCallback(s.m_Duration, callback);
            }
            return s;
        }
    }
}
