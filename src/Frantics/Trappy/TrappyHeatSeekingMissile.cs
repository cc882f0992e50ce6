/*
 * A homing missile moves toward its target player on every physics step until its follow time runs
 * out, then explodes. Init sets the target, the deadline and a looping follow sound. Explode plays
 * the explosion, releases that sound, removes the target's HeatSeekingTarget boost and destroys
 * the missile.
 */
using Frantics.Boosts;
using Frantics.PlayerComponents;
using GalvoNor;
using GalvoNor.Audio;
using UnityEngine;

namespace Frantics.Trappy
{
    [RequireComponent(typeof(Rigidbody))]
    public class TrappyHeatSeekingMissile : BaseGameObject
    {
        private ServerPlayer m_TargetPlayer;
        private float m_StopFollowTime;
        private AudioClipHandle m_FollowAudioSource;

        public void Init(ServerPlayer player)
        {
            m_TargetPlayer = player;
            // Absolute deadline: the follow duration counted from the time Init is called.
            m_StopFollowTime = Time.time + TrappyRules.Instance.MissileFollowDuration;

            AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_MISSILE_SPAWNED);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_HOMINGLAUNCHED);
            m_FollowAudioSource = AudioHelper.PlayAudio(new GlobalAudioManager.PlayConfig()
            {
                SoundID = AudioList.Get(AudioList.Sounds.BOUNCY_MISSILE_FOLLOWS),
                Loop = true
            });
        }

        void Update()
        {
            // Explodes when the deadline passes even if the target is gone, because Update does
            // not check m_TargetPlayer.
            if (Time.time > m_StopFollowTime)
            {
                Explode();
            }
        }

        private void FixedUpdate()
        {
            if (!m_TargetPlayer)
            {
                return;
            }

            // Re-aimed at the target's current position on every physics step, so the missile
            // turns instantly instead of arcing.
            Vector3 direction = (m_TargetPlayer.transform.position - transform.position).normalized;

            transform.forward = direction;

            // The distance per step is speed times step length. For example, speed 10 with a
            // 0.02-second step moves 0.2 units.
            Vector3 newPos = transform.position + transform.forward * TrappyRules.Instance.MissileSpeed * Time.fixedDeltaTime;
            cachedRigidbody.MovePosition(newPos);
        }

        public void Explode()
        {
            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_OMNI_EXPLOSION_TOONY, transform.position, Vector3.up);
            // The handle returned by ReleaseHandle replaces the stored one.
            m_FollowAudioSource = AudioClipHandle.ReleaseHandle(m_FollowAudioSource);
            m_TargetPlayer.RemoveBoostsOfType(BoostType.HeatSeekingTarget);
            Destroy(gameObject);
        }
    }
}
