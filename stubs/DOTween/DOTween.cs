// Stand-in for DOTween's static entry point (DG.Tweening.DOTween): global settings, sequence creation and the list
// of running tweens that the runner steps each frame on the stand-in's time.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Global speed of every tween (multiplies the frame's scaled delta time).</summary>
        public static float timeScale = 1f;

        /// <summary>When set, a tween whose target object was destroyed is killed quietly instead of touching it.</summary>
        public static bool useSafeMode = true;

        /// <summary>Tweens run on unscaled time (a pause or slow motion of Time.timeScale does not hold them), as the settings asset may say.</summary>
        public static bool defaultTimeScaleIndependent = false;

        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Runner;

        static DOTween()
        {
            // A stand-in reset (a new run in the same process) forgets every tween and the settings.
            Engine.Resetting += () =>
            {
                s_Tweens.Clear();
                s_Runner = null;
                timeScale = 1f;
                useSafeMode = true;
                defaultTimeScaleIndependent = false;
            };
        }

        /// <summary>A new empty sequence, playing; it starts on the runner's next update.</summary>
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        /// <summary>Hands a new tween to the runner (created on first use).</summary>
        internal static T Register<T>(T tween) where T : Tween
        {
            if (s_Runner == null)
            {
                GameObject runnerObject = new GameObject("[DOTween]");
                runnerObject.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(runnerObject);
                s_Runner = runnerObject.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills the running tweens whose target is <paramref name="target"/> (completing them first if asked); returns how many.</summary>
        internal static int Kill(object target, bool complete)
        {
            int killed = 0;
            List<Tween> running = new List<Tween>(s_Tweens);
            for (int i = 0; i < running.Count; i++)
            {
                Tween tween = running[i];
                if (!tween.m_Active || tween.m_SequenceParent != null || !ReferenceEquals(tween.m_Target, target))
                {
                    continue;
                }
                if (complete)
                {
                    tween.DoComplete();
                }
                tween.DoKill();
                killed++;
            }
            return killed;
        }

        /// <summary>One runner step: every playing tween advances by the frame's time; finished and killed ones leave.</summary>
        internal static void Step(float deltaTime)
        {
            double step = (double)deltaTime * timeScale;
            List<Tween> stepping = new List<Tween>(s_Tweens);
            for (int i = 0; i < stepping.Count; i++)
            {
                Tween tween = stepping[i];
                if (!tween.m_Active || tween.m_SequenceParent != null || !tween.m_Playing)
                {
                    continue;
                }
                if (useSafeMode && tween.TargetDestroyed)
                {
                    tween.DoKill();
                    continue;
                }
                tween.Advance(step);
            }
            s_Tweens.RemoveAll(t => !t.m_Active || t.m_SequenceParent != null);
        }
    }
}
