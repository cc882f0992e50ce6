/*
 * Plays a configured particle system, a sound, or both when Play is called; each part is skipped
 * when its enum is NONE.
 */
using Frantics.Common;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogEffectPlayer : BaseGameObject, IJogSceneContextInjector
    {
        // Serialized
        [SerializeField]
        private Transform m_RootTransform;
        [SerializeField]
        private ParticleList.ParticleSystems m_ParticleSystem = ParticleList.ParticleSystems.NONE;
        [SerializeField]
        private AudioList.Sounds m_Sound = AudioList.Sounds.NONE;
        [SerializeField]
        private Vector3 m_PositionOffset = Vector3.zero;
        [SerializeField]
        private Vector3 m_NormalVector = Vector3.up;
        [SerializeField]
        private float m_Duration = 1f;

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void Play()
        {
            if (m_ParticleSystem != ParticleList.ParticleSystems.NONE)
            {
                // Passes the offset, normal, duration and root transform, with false where
                // JogFinishLine passes its confetti Loop setting.
                ParticleHelper.PlayParticleSystem(m_ParticleSystem, m_PositionOffset, m_NormalVector, m_Duration, false, m_RootTransform);
            }

            if (m_Sound != AudioList.Sounds.NONE)
            {
                AudioHelper.PlayAudio(m_Sound);
            }
        }
    }
}
