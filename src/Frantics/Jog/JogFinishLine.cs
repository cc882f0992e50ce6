/*
 * Finish line that reacts to the first JogPlayer entering its trigger. It starts the configured
 * confetti, plays crowd and voice-over audio, and raises FinishReached. Tutorial finish lines skip
 * the effects but still raise the event. The started particle systems are kept so that OnDisable
 * can stop them.
 */
using System;
using System.Collections.Generic;
using Frantics.MiteMex;
using GalvoNor;
using UnityEngine;

using Frantics.Particles;

namespace Frantics.Jog
{
    public class JogFinishLine : BaseGameObject, IJogSceneContextInjector
    {
        // Serialized
        [SerializeField]
        private AudioList.Sounds m_VOSoundOnTrigger = AudioList.Sounds.NONE;
        [SerializeField]
        private bool m_TutorialFinish;

        [SerializeField]
        private List<Confetti> m_Confetties = new List<Confetti>();

        // Not serialized
        private List<FranticsParticleSystem> m_ParticleSystemConfettis = new List<FranticsParticleSystem>();
        /// <summary>
        /// Set on the first player entry and never cleared here, so each instance reacts at most
        /// once.
        /// </summary>
        private bool b_Triggered;
        public JogSceneContext JogSceneContext { get; set; }

        [Serializable]
        private class Confetti
        {
            public Transform RootTransform;
            public ParticleList.ParticleSystems ParticleSystem;
            public Vector3 Position = Vector3.zero;
            public Vector3 NormalVector = Vector3.up;
            public float Duration = -1f;
            public bool Loop = true;
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Each stored system is stopped and its slot nulled before the list is cleared; the
            // confetti does not start again afterwards because b_Triggered stays set.
            for (int i = 0; i < m_ParticleSystemConfettis.Count; i++)
            {                
                ParticleHelper.StopParticleSystem(m_ParticleSystemConfettis[i]);
                m_ParticleSystemConfettis[i] = null;
            }
            m_ParticleSystemConfettis.Clear();
        }

        void OnTriggerEnter(Collider col)
        {
            if (!b_Triggered && col.gameObject.GetComponent<JogPlayer>() != null)
            {
                b_Triggered = true;
                if (!m_TutorialFinish)
                {
                    for (int i = 0; i < m_Confetties.Count; i++)
                    {
                        Confetti confetti = m_Confetties[i];
                        m_ParticleSystemConfettis.Add(ParticleHelper.PlayParticleSystem(confetti.ParticleSystem, confetti.Position, confetti.NormalVector, -1f, confetti.Loop, confetti.RootTransform));
                    }

                    AudioHelper.PlayAudio(AudioList.Sounds.GEN_WEEEECROWD);

                    // The extra points cue plays only when the config is a tutorial and it is
                    // round 1.
                    if (this.JogSceneContext.Config.IsTutorial && this.JogSceneContext.GameState.CurrentRound == 1)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_INS_POINTS);
                    }

                    if (m_VOSoundOnTrigger != AudioList.Sounds.NONE)
                    {
                        AudioHelper.PlayAudio(m_VOSoundOnTrigger);
                    }                    
                }

                // Raised for both tutorial and regular finish lines.
                KNEvents.Instance.Raise(new FinishReached());
            }
        }

        public class FinishReached : KNBaseEvent
        { }
    }
}
