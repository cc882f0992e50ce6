// Stand-in for DOTween's Sequence (DG.Tweening): a timeline of tweens, intervals and callbacks. Children are placed
// at times on the sequence's own timeline and rendered from it; callbacks fire when the playhead passes them.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal double Time;
            internal int Order;
            internal Tween Tween;
            internal TweenCallback Callback;
        }

        readonly List<Item> m_Items = new List<Item>();
        /// <summary>Last rendered position inside the current loop; -1 before the first render of a loop.</summary>
        double m_RenderedPosition = -1.0;
        int m_RenderedLoop;

        internal Sequence() : base(Ease.Linear)
        {
        }

        /// <summary>Places <paramref name="tween"/> at <paramref name="time"/> (plus its own delay); the runner no longer steps it.</summary>
        internal void InsertTween(double time, Tween tween)
        {
            // Only null and inactive tweens are refused here, silently; DOTween logs an error
            // instead and also refuses a tween already nested in a sequence.
            if (tween == null || !tween.m_Active)
            {
                return;
            }
            tween.m_SequenceParent = this;
            time += tween.m_Delay;
            tween.m_Delay = 0f;
            tween.m_DelayComplete = true;
            if (tween.m_Loops < 0)
            {
                tween.m_Loops = 1;
            }
            m_Items.Add(new Item { Time = time, Order = m_Items.Count, Tween = tween });
            double end = time + tween.FullDuration;
            if (end > m_Duration)
            {
                m_Duration = end;
            }
        }

        internal void InsertCallback(double time, TweenCallback callback)
        {
            m_Items.Add(new Item { Time = time, Order = m_Items.Count, Callback = callback });
            if (time > m_Duration)
            {
                m_Duration = time;
            }
        }

        internal void AddInterval(double interval)
        {
            m_Duration += interval;
        }

        internal override void Startup()
        {
            // Children are rendered in time order (insertion order among equal times), so that later ones win.
            m_Items.Sort((a, b) => a.Time != b.Time ? a.Time.CompareTo(b.Time) : a.Order.CompareTo(b.Order));
        }

        internal override void RenderLoop(int loopIndex, double loopPosition)
        {
            while (m_RenderedLoop < loopIndex)
            {
                // Finish the loop that was playing, then set up the next one.
                bool wasBackwards = m_LoopType == LoopType.Yoyo && (m_RenderedLoop % 2) == 1;
                RenderTo(wasBackwards ? 0.0 : m_Duration);
                if (!m_Active)
                {
                    return;
                }
                m_RenderedLoop++;
                if (m_LoopType != LoopType.Yoyo)
                {
                    for (int i = m_Items.Count - 1; i >= 0; i--)
                    {
                        Tween child = m_Items[i].Tween;
                        if (child != null && child.m_Active && child.m_StartupDone)
                        {
                            child.Goto(0.0);
                        }
                    }
                    m_RenderedPosition = -1.0;
                }
            }
            bool backwards = m_LoopType == LoopType.Yoyo && (loopIndex % 2) == 1;
            double local = backwards ? m_Duration - loopPosition : loopPosition;
            if (m_Ease != Ease.Linear || m_CustomEase != null || m_EaseCurve != null)
            {
                local = m_Duration * EvaluateEase(local, m_Duration);
            }
            RenderTo(local);
        }

        /// <summary>Moves the playhead inside the current loop to <paramref name="position"/>, rendering children and firing passed callbacks.</summary>
        void RenderTo(double position)
        {
            double previous = m_RenderedPosition;
            m_RenderedPosition = position;
            if (position >= previous)
            {
                for (int i = 0; i < m_Items.Count && m_Active; i++)
                {
                    Item item = m_Items[i];
                    if (item.Callback != null)
                    {
                        if (previous < item.Time && item.Time <= position)
                        {
                            item.Callback();
                        }
                        continue;
                    }
                    Tween child = item.Tween;
                    if (!child.m_Active || item.Time > position)
                    {
                        continue;
                    }
                    double childFull = child.FullDuration;
                    if (child.m_Complete && previous >= item.Time + childFull)
                    {
                        continue;
                    }
                    child.Goto(System.Math.Min(position - item.Time, childFull));
                }
            }
            else
            {
                for (int i = m_Items.Count - 1; i >= 0 && m_Active; i--)
                {
                    Item item = m_Items[i];
                    if (item.Callback != null)
                    {
                        if (position < item.Time && item.Time <= previous)
                        {
                            item.Callback();
                        }
                        continue;
                    }
                    Tween child = item.Tween;
                    if (!child.m_Active || !child.m_StartupDone)
                    {
                        continue;
                    }
                    double childFull = child.FullDuration;
                    if (position >= item.Time + childFull && previous >= item.Time + childFull)
                    {
                        continue;
                    }
                    child.Goto(System.Math.Max(0.0, System.Math.Min(position - item.Time, childFull)));
                }
            }
        }

        internal override void DoKill()
        {
            base.DoKill();
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].Tween != null)
                {
                    m_Items[i].Tween.DoKill();
                }
            }
        }
    }
}
