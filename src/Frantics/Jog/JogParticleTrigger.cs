/*
 * Plays every listed JogEffectPlayer once when any collider enters, until Reset arms the trigger
 * again.
 */
using System.Collections.Generic;
using Frantics.MiteMex;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogParticleTrigger : BaseGameObject, IJogSceneContextInjector
    {
        // Serialized
        [SerializeField]
        private Collider m_TriggerCollider;

        [SerializeField]
        private List<JogEffectPlayer> m_Effects = new List<JogEffectPlayer>();

        // Not serialized
        private bool m_Triggered;

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        /// <summary>
        /// Unity also calls a public Reset method in the editor when the component is added or
        /// reset.
        /// </summary>
        public void Reset()
        {
            m_Triggered = false;
        }

        void OnTriggerEnter(Collider col)
        {
            // Any collider fires the trigger; there is no player check.
            if (!m_Triggered)
            {
                m_Triggered = true;                
                for (int i = 0; i < m_Effects.Count; i++)
                {
                    m_Effects[i].Play();
                }
            }
        }
    }
}
