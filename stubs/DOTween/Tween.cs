// Stand-in for DOTween's Tween (DG.Tweening): the base of tweeners and sequences; keeps the timeline (delay, loops,
// ease, callbacks) and moves it when the runner steps it or its sequence renders it.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        /// <summary>Tolerance (seconds) so that sums of float frame steps reach the end on the frame they should.</summary>
        internal const double TimeEpsilon = 1e-5;

        internal object m_Target;
        internal float m_Delay;
        internal double m_Duration;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal Ease m_Ease;
        internal AnimationCurve m_EaseCurve;
        internal EaseFunction m_CustomEase;
        internal float m_EaseOvershootOrAmplitude = 1.70158f;
        internal float m_EasePeriod;
        internal TweenCallback m_OnComplete;

        internal bool m_Active = true;
        internal bool m_Playing = true;
        internal bool m_Complete;
        internal bool m_StartupDone;
        internal bool m_DelayComplete;
        internal double m_ElapsedDelay;
        /// <summary>Time since the start (after the delay), over all loops.</summary>
        internal double m_Position;
        internal Sequence m_SequenceParent;

        internal Tween(Ease defaultEase)
        {
            m_Ease = defaultEase;
        }

        /// <summary>Length of all loops without the delay (infinite for endless loops).</summary>
        internal double FullDuration
        {
            get { return m_Loops < 0 ? double.PositiveInfinity : m_Duration * m_Loops; }
        }

        /// <summary>True when the target is an engine object that has been destroyed.</summary>
        internal bool TargetDestroyed
        {
            get
            {
                return m_Target is UnityEngine.Object engineObject && engineObject == null;
            }
        }

        /// <summary>First render: read start values (a tweener) or order the timeline (a sequence).</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at <paramref name="loopPosition"/> (0..duration) of loop <paramref name="loopIndex"/>.</summary>
        internal abstract void RenderLoop(int loopIndex, double loopPosition);

        /// <summary>Progress of this tween's ease at <paramref name="time"/> of <paramref name="duration"/>.</summary>
        internal float EvaluateEase(double time, double duration)
        {
            return EaseManager.Evaluate(m_Ease, m_CustomEase, m_EaseCurve, (float)time, (float)duration, m_EaseOvershootOrAmplitude, m_EasePeriod);
        }

        /// <summary>Steps a tween that the runner owns (not one inside a sequence) by <paramref name="deltaTime"/>.</summary>
        internal void Advance(double deltaTime)
        {
            if (!m_DelayComplete)
            {
                m_ElapsedDelay += deltaTime;
                if (m_ElapsedDelay < m_Delay - TimeEpsilon)
                {
                    return;
                }
                deltaTime = Math.Max(0.0, m_ElapsedDelay - m_Delay);
                m_DelayComplete = true;
            }
            Goto(m_Position + deltaTime);
            if (m_Active && m_Complete)
            {
                DoKill();
            }
        }

        /// <summary>Moves the playhead to <paramref name="position"/> (after the delay) and renders; OnComplete fires on reaching the end.</summary>
        internal void Goto(double position)
        {
            if (!m_StartupDone)
            {
                m_StartupDone = true;
                Startup();
            }
            bool wasComplete = m_Complete;
            double full = FullDuration;
            if (position < 0.0)
            {
                position = 0.0;
            }
            bool complete = m_Loops >= 0 && position >= full - TimeEpsilon;
            if (complete)
            {
                position = full;
            }
            m_Position = position;

            int loopIndex;
            double loopPosition;
            if (m_Duration <= 0.0)
            {
                complete = m_Loops >= 0;
                loopIndex = Math.Max(m_Loops - 1, 0);
                loopPosition = 0.0;
            }
            else if (complete)
            {
                loopIndex = m_Loops - 1;
                loopPosition = m_Duration;
            }
            else
            {
                loopIndex = (int)Math.Floor(position / m_Duration);
                loopPosition = position - loopIndex * m_Duration;
            }
            m_Complete = complete;
            RenderLoop(loopIndex, loopPosition);
            if (complete && !wasComplete && m_Active && m_OnComplete != null)
            {
                m_OnComplete();
            }
        }

        /// <summary>Jumps to the end of the last loop (firing what lies on the way), unless the loops never end.</summary>
        internal void DoComplete()
        {
            if (!m_Active || m_Complete || m_Loops < 0)
            {
                return;
            }
            m_DelayComplete = true;
            Goto(FullDuration);
        }

        /// <summary>Stops the tween for good; a killed tween is never rendered again.</summary>
        internal virtual void DoKill()
        {
            m_Active = false;
            m_Playing = false;
        }
    }
}
