/*
 * Fires a confetti shot: it triggers the gun's Shoot animation, plays a gunshot sound and starts
 * the configured particle system in the configured direction, parented to the shoot transform.
 */
using UnityEngine;
using GalvoNor;
using GalvoNor.Audio;

namespace Frantics
{
    public class ConfettiGun : BaseGameObject
    {
        [SerializeField] private Transform   m_ShootParticlesTransform;
        [SerializeField] private Vector3     m_ShootParticleDirection = Vector3.up;
        [SerializeField] private float       m_ShootParticleDuration = -1.0f;
        [SerializeField] private ParticleList.ParticleSystems m_ShootParticles = ParticleList.ParticleSystems.PRT_DIR_CONFETTISHOT_GUN;
        [SerializeField] private Animator    m_GunAnimator;

        public void Shoot()
        {
            D.GameLog("Shooting from the gun!");
            // m_GunAnimator is used without a null check, so it must be assigned before Shoot is
            // called.
            m_GunAnimator.SetTrigger("Shoot");
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_GUNSHOT);

            Transform parentTransform = m_ShootParticlesTransform;

            ParticleHelper.PlayParticleSystem(m_ShootParticles, Vector3.zero, m_ShootParticleDirection, m_ShootParticleDuration, false, parentTransform);
        }
    }
}
