// Stand-in for DOTween's TweenExtensions (DG.Tweening): control and queries on a created tween. A null tween is
// ignored, as DOTween does.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with <paramref name="complete"/> it first jumps to its end (firing OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.m_Active)
            {
                return;
            }
            if (complete)
            {
                t.DoComplete();
            }
            t.DoKill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.m_Active)
            {
                t.m_Playing = true;
            }
            return t;
        }

        /// <summary>False once the tween was killed (a finished tween is killed at once).</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.m_Active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.m_Active && t.m_Playing && !t.m_Complete;
        }

        /// <summary>For a coroutine: waits until the tween has completed or was killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null || !t.m_Active)
            {
                return null;
            }
            return new WaitForTweenCompletion(t);
        }

        sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            readonly Tween m_Tween;

            internal WaitForTweenCompletion(Tween tween)
            {
                m_Tween = tween;
            }

            public override bool keepWaiting
            {
                get { return m_Tween.m_Active && !m_Tween.m_Complete; }
            }
        }
    }
}
