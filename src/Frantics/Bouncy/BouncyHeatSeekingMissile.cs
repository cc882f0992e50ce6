/*
 * A homing missile that turns to face its target player every physics step for a fixed time, then
 * keeps flying straight along its last heading. Init sets the target and deadline, plays launch
 * sounds and starts a looping follow sound attached to the missile. When following stops, the
 * target's HeatSeekingTarget boost is removed. If the target becomes deflated, the missile
 * explodes. Explode runs at most once: it releases the loop, removes the target's boost and
 * destroys the object. OnDestroy releases the loop again to cover destruction by any other route.
 */
using UnityEngine;
using Frantics.Boosts;
using GalvoNor;
using GalvoNor.Audio;

namespace Frantics.Bouncy
{
    [RequireComponent(typeof(Rigidbody))]
    public class BouncyHeatSeekingMissile : BaseGameObject
    {
        [SerializeField] private float m_Speed = 2;
        [SerializeField] private float m_FollowDuration = 5;

        private BouncyPlayer m_TargetPlayer = null;
        /// <summary>
        /// Absolute time from Time.time. For example, Init at time 10 with the default 5-second
        /// duration stops following after time 15.
        /// </summary>
        private float m_StopFollowTime = 0;
        private bool m_IsFollowing = false;
        /// <summary>
        /// Guards Explode, because Update can call it on every frame while the target stays
        /// deflated.
        /// </summary>
        private bool m_DidExplode = false;
        
        private AudioClipHandle m_FollowAudioSource;
        
        public void Init(BouncyPlayer player)
        {
            m_TargetPlayer = player;
            m_StopFollowTime = Time.time + m_FollowDuration;
            m_IsFollowing = true;
            m_DidExplode = false;

            AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_MISSILE_SPAWNED);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_HOMINGLAUNCHED);
            m_FollowAudioSource = AudioHelper.PlayAudio(new GlobalAudioManager.PlayConfig
            {
                SoundID = AudioList.Get(AudioList.Sounds.BOUNCY_MISSILE_FOLLOWS),
                Loop = true,
                Target = cachedTransform
            });
        }

        private void Update()
        {
            if (m_IsFollowing && Time.time > m_StopFollowTime)
            {
                if (m_TargetPlayer)
                {
                    // The Unity null check skips a target that has already been destroyed.
                    m_TargetPlayer.RemoveBoostsOfType(BoostType.HeatSeekingTarget);
                }
                m_IsFollowing = false;
            }

            if(m_TargetPlayer != null && m_TargetPlayer.IsInState(BouncyPlayer.EPlayerState.DEFLATED))
            {
                Explode();
            }
        }

        private void FixedUpdate()
        {
            // Without a target, including before Init, the missile does not move at all.
            if (!m_TargetPlayer)
                return;

            if(m_IsFollowing)
            {
                Vector3 targetDiff = (m_TargetPlayer.transform.position - transform.position).normalized;
                cachedRigidbody.rotation = Quaternion.LookRotation(targetDiff);
            }

            // Moves m_Speed units per second along the current facing. At the default speed of 2
            // and a 0.02 s step, that is 0.04 units per step.
            Vector3 newPos = transform.position + transform.forward * m_Speed * Time.fixedDeltaTime;
            cachedRigidbody.MovePosition(newPos);
        }

         public void Explode(bool playEffects = true)
        {
            if (m_DidExplode)
                return;

            m_DidExplode = true;

            if (playEffects)
            {                            
                ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_OMNI_EXPLOSION_TOONY, transform.position, Vector3.up);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);
            }

            // The handle returned by the release is stored back, so OnDestroy's later release acts
            // on that returned handle.
            m_FollowAudioSource = AudioClipHandle.ReleaseHandle(m_FollowAudioSource);
            
            if (m_TargetPlayer != null)
            {
                m_TargetPlayer.RemoveBoostsOfType(BoostType.HeatSeekingTarget);
            }

            Destroy(gameObject); 
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_FollowAudioSource = AudioClipHandle.ReleaseHandle(m_FollowAudioSource);
        }
    }
}
