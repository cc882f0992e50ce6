/*
 * Server-side stomp: Initialize binds the owning player, tints child renderers and stores the
 * tuning values; Stomp checks the cooldown, stamps the time and starts a coroutine that, after the
 * delay, plays sound and particles and pushes every rigidbody in a sphere. Subclasses change
 * behaviour only by overriding the three getters. Balls hit by the stomp credit the player's stats
 * and record them as the ball's last influencer.
 */
using Frantics.Core;
using GalvoNor;
using System.Collections;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyStomp : BaseGameObject
    {
        [SerializeField]
        private ParticleList.ParticleSystems m_StompParticleSystem;

        private Animator m_Animator;
        private float m_LastStompTimeStamp;
        private Frantics.PlayerComponents.ServerPlayer m_Player;

        private float m_StompForce;
        private float m_StompCooldownTime;
        private float m_StompRange;
        private float m_StompUpwardsFactor;
        private float m_StompDelay;
        private bool m_StompAffectsPlayers;

        /// <summary>
        /// Virtual getters let subclasses replace a tuning value; the coroutine and CanStomp read
        /// through them, never the fields directly.
        /// </summary>
        protected virtual float GetStompForce() { return m_StompForce; }
        protected virtual float GetStompCooldown() { return m_StompCooldownTime; }
        protected virtual float GetStompRange() { return m_StompRange; }

        public void Initialize(Frantics.PlayerComponents.ServerPlayer player, float stompForce, float stompCooldownTime, float stompRange, float stompUpwardsFactor, float stompDelay, bool stompAffectsPlayers)
        {
            m_Player = player;
            var playerColorRenderers = cachedGameObject.GetComponentsInChildren<HeavySetRenderersPlayerColor>();
            for (int i = 0; i < playerColorRenderers.Length; ++i)
            {
                playerColorRenderers[i].SetColor(m_Player.PlayerData.AvatarColor);
            }

            m_StompForce = stompForce;
            m_StompCooldownTime = stompCooldownTime;
            m_StompRange = stompRange;
            m_StompUpwardsFactor = stompUpwardsFactor;
            m_StompDelay = stompDelay;
            m_StompAffectsPlayers = stompAffectsPlayers;
        }

        public void Stomp()
        {
            if (CanStomp())
            {
                // The cooldown runs from the press, not from the impact after the delay.
                m_LastStompTimeStamp = Time.time;
                StartCoroutine(StompCoroutine());
            }
        }

        private IEnumerator StompCoroutine()
        {
            yield return new WaitForSeconds(m_StompDelay);
            AudioHelper.PlayAudio(AudioList.Sounds.HEAVY_STOMP);
            ParticleHelper.PlayParticleSystem(m_StompParticleSystem, cachedTransform.position, Vector3.up);

            // The sphere is centred on this stomp object, and the inverted mask keeps every layer
            // except the one named.
            Collider[] collidersInRange = Physics.OverlapSphere(cachedTransform.position, GetStompRange(), ~ LayerMask.GetMask("NoPlayerCollision"));
            for (int i = 0; i < collidersInRange.Length; ++i)
            {
                Rigidbody rigidbody = collidersInRange[i].GetComponent<Rigidbody>();

                bool doesTheColliderHasTheAffectedType;
                if (m_StompAffectsPlayers)
                {
                    // With player hits on, only the stomping player's own body is skipped.
                    doesTheColliderHasTheAffectedType = rigidbody != null && 
                                                        rigidbody != m_Player.cachedRigidbody;
                }
                else
                {
                    // With player hits off, any collider carrying a ServerPlayer is skipped.
                    doesTheColliderHasTheAffectedType = rigidbody != null &&
                                                        collidersInRange[i].GetComponent<Frantics.PlayerComponents.ServerPlayer>() == null;
                }

                if (doesTheColliderHasTheAffectedType)
                {
                    // The push direction is measured from the player, not from the sphere centre,
                    // and is flattened before normalizing so height differences don't weaken it.
                    Vector3 direction = rigidbody.position - m_Player.cachedTransform.position;
                    direction.y = 0;
                    direction.Normalize();
                    // The result is not unit length: a body at offset (3, 0, 4) gives (0.6,
                    // factor, 0.8).
                    direction.y = m_StompUpwardsFactor;

                    float stompForce = rigidbody.gameObject.GetComponent<Final.FinalResettableBlocker>() != null ? 0.08f : GetStompForce();

                    // Scaling by mass makes the velocity change the same for light and heavy
                    // bodies.
                    rigidbody.AddForce(direction * stompForce * rigidbody.mass, ForceMode.Impulse);
                }

                 // Checked for every collider in range, whatever the push branch decided.
                 var heavyBall = collidersInRange[i].GetComponent<HeavyBall>();
                 if (heavyBall != null)
                 {
                     m_Player.AddToStat(PlayerStatisticsType.GAME_SPECIFIC_FAVORITE_VALUE, 1.0f);
                     m_Player.AddToStat(PlayerStatisticsType.GAME_SPECIFIC_SECRET_VALUE, 1.0f);
                     // The cast requires the owner to be a HeavyPlayer; any other ServerPlayer
                     // throws here.
                     heavyBall.SetLastPlayerWhoInfluencedBall((HeavyPlayer)m_Player);
                 }
            }
        }

        public bool CanStomp()
        {
            // Strictly greater: with a 2 s cooldown and a stamp at 10 s, 12.0 fails and 12.01
            // passes. The stamp starts at 0, so the first stomp waits until game time exceeds one
            // cooldown.
            return Time.time - m_LastStompTimeStamp > GetStompCooldown();
        }
    }
}
