/*
 * A dynamite in the final game that sits on one player and passes to others on contact.
 * ArmDynamite starts a looping fuse sound and the lifetime timer, and Update explodes it once
 * FinalRules.DynamiteLifeTime is exceeded. The explosion stuns and launches the current holder and
 * raises FinalDynamiteExploded and a camera shake before the dynamite destroys itself.
 * PassToPlayer moves ownership and the collision listener between players with a 0.25 second
 * cooldown. Game end or a player reset destroys it, and OnDestroy removes listeners, visuals and
 * the fuse sound handle.
 */
using UnityEngine;
using GalvoNor;
using Frantics.Core;
using Frantics.Boosts;
using Frantics.PlayerComponents;
using System.Linq;
using System;

using Frantics.Particles;

namespace Frantics.Final
{
    public class FinalDynamiteObject : BaseGameObject
    {   
        [SerializeField] private AvatarItemAttacher m_AttachableItem;
        [SerializeField] private GameObject m_SparksObject;

        private FinalPlayer m_Player;
        /// <summary>
        /// Seconds since arming; it counts only while armed and not exploding.
        /// </summary>
        private float m_SecondsAlive;

        private bool m_IsArmed;
        private bool m_IsExploding;
        
        private GalvoNor.Audio.AudioClipHandle m_FuseSound;
        
        private Frantics.Particles.FranticsParticleSystem m_FuseParticles;

        /// <summary>
        /// Time.time of the last pass to a non-Chu player, used for the pass cooldown.
        /// </summary>
        private float m_LastPassTimeStamp;
        
        protected override void Awake()
        {
            base.Awake();

            KNEvents.Instance.AddListener<FinalGameState.GameEndedEvent>(OnGameEnd);
            KNEvents.Instance.AddListener<FinalAboutToResetPlayers>(OnAboutToResetPlayers);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<FinalGameState.GameEndedEvent>(OnGameEnd);
            KNEvents.Instance.RemoveListener<FinalAboutToResetPlayers>(OnAboutToResetPlayers);

            // Removes the callback from the current holder so later collisions do not reach a
            // destroyed object.
            if (m_Player != null)
                m_Player.StopListeningToCollision(OnOwnerCollidedWithOtherPlayer);

            // The attached visuals are destroyed together with the dynamite.
            if (m_AttachableItem != null)
                Destroy(m_AttachableItem.cachedGameObject);

            if(m_FuseSound != null)
            {
                GalvoNor.Audio.AudioClipHandle.ReleaseHandle(m_FuseSound);
            }
        }

        void Update()
        {
            if(m_IsArmed && m_IsExploding == false)
            {
                m_SecondsAlive += Time.deltaTime;
                // The comparison is strictly greater than the lifetime, so the dynamite explodes
                // on the first frame past it.
                if(m_SecondsAlive > FinalRules.Instance.DynamiteLifeTime)
                {
                    Explode();
                }
            }
        }

        void Explode()
        {
            // With no holder, only the sound, events, shake and destruction below happen.
            if(m_Player != null)
            {
                //Explode particle
                ParticleHelper.PlayParticleSystem(FinalRules.Instance.DynamiteParticlesHit, cachedTransform.position, Vector3.up);

                //Throw the player
                Vector2 p = UnityEngine.Random.insideUnitCircle.normalized;
                // The horizontal direction is random, and the vertical part is the multiplier, set
                // before normalizing. Example: p = (1, 0) and a multiplier of 1 give (1, 1, 0),
                // normalized to about (0.71, 0.71, 0), then scaled by DynamiteExplosionForce.
                Vector3 dir = new Vector3(p.x, FinalRules.Instance.DynamiteVerForceMultiplier, p.y);
                dir.Normalize();

                //ACTIVATE DIRECT STUN 
                m_Player.SetStunned();

                m_Player.ApplyHit(dir * FinalRules.Instance.DynamiteExplosionForce, AudioList.Sounds.GEN_HIT, ParticleList.ParticleSystems.NONE, true);
            }

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);

            StopFuseSound();

            if(m_SparksObject != null)
                m_SparksObject.SetActive(false);

            if(m_Player != null)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, m_Player.AvatarInfo.AvatarID);
                ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_DIR_SMOKETRAIL_SMALL, cachedTransform.position, Vector3.up, 10);
            }
          
            //This bomb has exploded
            m_IsExploding = true;

            //Alert other components that we exploded
            KNEvents.Instance.Raise(new FinalDynamiteExploded());

            // m_IsExploding is already set here, so pass attempts made while these events are
            // handled are ignored and Update stops counting.
            KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
            {
                duration = FinalRules.Instance.CameraShakeExplosionDuration,
                intensity = FinalRules.Instance.CameraShakeExplosionStrength,
            });

            //Destroy the bomb
            Destroy(cachedGameObject);
        }

        public void StopFuseSound()
        {
            if(m_FuseSound != null)
            {
                m_FuseSound.Stop();
            }
        }

        private void OnOwnerCollidedWithOtherPlayer(FinalPlayer otherPlayer)
        {
            PassToPlayer(otherPlayer);
        }

        private void OnGameEnd(FinalGameState.GameEndedEvent e)
        {
            Destroy(cachedGameObject);
        }

        private void OnAboutToResetPlayers(FinalAboutToResetPlayers e)
        {
            Destroy(cachedGameObject);
        }

        public void ArmDynamite()
        {
            //Start ticking
            m_IsArmed = true;
            // Arming resets the timer to zero.
            m_SecondsAlive = 0;

            m_FuseSound = AudioHelper.PlayAudio(new GalvoNor.Audio.GlobalAudioManager.PlayConfig()
            {
                SoundID = AudioList.Get(AudioList.Sounds.GEN_BOMB_FUSE),
                Loop = true,
            });

            if(m_SparksObject != null)
                m_SparksObject.SetActive(true);
        }

        public void PassToPlayer(FinalPlayer newOwner)
        {
            // Cooldown of 0.25 seconds since the last pass, so two players touching over several
            // frames do not swap the dynamite every frame.
            if (Time.time - m_LastPassTimeStamp < 0.25f)
                return;

            // No passing once the explosion has begun.
            if (m_IsExploding)
                return;

            //Remove listeners from the existing player
            if(m_Player != null)
            {
                m_Player.StopListeningToCollision(OnOwnerCollidedWithOtherPlayer);
            }

            // A Chu dynamite player is asked to recreate its own dynamite with 0.1, and this
            // object is destroyed; m_Player and the cooldown stamp are left unchanged.
            if (newOwner is FP_Chu_Dynamite)
            {
                //If passing to a chu player, recreate a dynamite and remove this one
                FP_Chu_Dynamite chu = newOwner as FP_Chu_Dynamite;
                if(chu != null)
                {
                    chu.RecreateDynamite(0.1f);
                    Destroy(this.cachedGameObject);
                }
            }
            else
            {
                m_Player = newOwner;
                // Parenting to the holder makes the dynamite follow that player.
                this.cachedTransform.parent = m_Player.cachedTransform;

                // Only the current holder's collisions trigger further passes.
                m_Player.ListenToCollision(OnOwnerCollidedWithOtherPlayer);

                AttachVisualsToPlayer(m_Player);

                m_LastPassTimeStamp = Time.time;
            }
        }

        public void AttachVisualsToPlayer(FinalPlayer player)
        {
            // A null or destroyed player leaves the visuals where they are.
            if (player)
            {
               m_AttachableItem.AttachedToAvatar(player.VisualsRoot.gameObject);
            }
        }
    }
}
