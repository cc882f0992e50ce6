// Stand-in for DOTween's Tweener (DG.Tweening): a tween of one value, which reads its start value when it starts
// (after its delay) and writes the eased value each time it is rendered.
using System;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }

        /// <summary>Writes the value at eased progress <paramref name="progress"/> (0 start, 1 end; loops add whole units when incremental).</summary>
        internal abstract void Apply(float progress);

        internal override void RenderLoop(int loopIndex, double loopPosition)
        {
            if (TargetDestroyed)
            {
                return;
            }
            bool backwards = m_LoopType == LoopType.Yoyo && (loopIndex % 2) == 1;
            double local = backwards ? m_Duration - loopPosition : loopPosition;
            float progress = m_Duration <= 0.0 ? (backwards ? 0f : 1f) : EvaluateEase(local, m_Duration);
            if (m_LoopType == LoopType.Incremental)
            {
                progress += loopIndex;
            }
            Apply(progress);
        }
    }

    /// <summary>A tweener built from two closures: one reads the start state, one writes a state for a progress.</summary>
    internal sealed class ActionTweener : Tweener
    {
        readonly Action m_ReadStart;
        readonly Action<float> m_Write;

        internal ActionTweener(object target, float duration, Action readStart, Action<float> write)
        {
            m_Target = target;
            m_Duration = duration;
            m_ReadStart = readStart;
            m_Write = write;
        }

        internal override void Startup()
        {
            if (!TargetDestroyed)
            {
                m_ReadStart();
            }
        }

        internal override void Apply(float progress)
        {
            m_Write(progress);
        }
    }
}
