/*
 * Acts as a barrier at the edge of the play area that punishes rocket players who hit it. On the
 * race start event it activates itself, triggers its laser animation and, if set to, turns itself
 * off again after a delay. A hit from a frame whose player is not stunned either pushes the frame
 * diagonally away or freezes and stuns the player, can lighten the frame, and plays hurt, particle
 * and explosion effects.
 */
using UnityEngine;
using System.Collections;
using GalvoNor;

namespace Frantics.Rocket
{
    public class RocketPlayAreaLimiter : GalvoNor.BaseGameObject
    {
        public Vector3 m_direction = Vector3.up;

        Vector3 m_StartPosition;

        [Tooltip("If this is enabled, it means this limiter is supposed to be the top one and thus pushes the players down. If disabled, it will push the players up.")]
        [SerializeField]
        bool m_IsUpperLimiter;

        /// <summary>
        /// Lets the race-start coroutine switch the limiter off once m_waitDelay seconds have
        /// passed.
        /// </summary>
        [SerializeField]
        bool m_TurnOffonRaceStart;

        [Tooltip("If this is enabled, players will get pushed by below defined forces, when impacting with this collider. If disabled, player will be stopped completely.")]
        [Header("Player Forces")]
        [SerializeField]
        bool m_PushPlayer;
        [SerializeField]
        float m_PlayerPushForce;
        [SerializeField]
        float m_PlayerTorqueForce;

        [Tooltip("If this is enabled, players mass will be reduced by factor defined below.")]
        [Header("Frame manipulation")]
        [SerializeField]
        bool m_ChangeMass;
        [SerializeField]
        Animator m_laserAnimator;
        /// <summary>
        /// Seconds from race start until the limiter may turn off; it is only used when
        /// m_TurnOffonRaceStart is set.
        /// </summary>
        [SerializeField]
        float m_waitDelay = 11f;
        [SerializeField]
        bool m_FreezePlayer = true;
        [SerializeField]
        float m_PlayerForceDuration = 1.0f;
        [SerializeField]
        float m_MassChangeFactor = 0.1f;

        Collider m_CachedCollider;
        public Collider cachedCollider
        {
            get
            {
                if (m_CachedCollider == null)
                {
                    m_CachedCollider = GetComponent<Collider>();
                }
                return m_CachedCollider;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            m_StartPosition = cachedTransform.position;

            KNEvents.Instance.AddListener<RocketRaceStarted>(StartRace);


            cachedTransform.position = m_StartPosition;

        }

        public void StartRace(RocketRaceStarted e)
        {
            gameObject.SetActive(true);
            // An inactive parent keeps the object out of the hierarchy, and a coroutine cannot
            // start there, so in that case neither the animation nor the countdown runs.
            if (gameObject.activeInHierarchy)
            {
                if (m_laserAnimator != null)
                {
                    m_laserAnimator.SetTrigger("On");
                }
                StartCoroutine(StartRaceCountDownDelay());
            }
        }


        public IEnumerator StartRaceCountDownDelay()
        {
            yield return new WaitForSeconds(m_waitDelay);

            if (cachedGameObject.activeInHierarchy && m_TurnOffonRaceStart)
            {
                if (m_laserAnimator != null)
                {
                    m_laserAnimator.SetTrigger("Off");
                    // Gives the Off animation a second to play before deactivation, which also
                    // ends this coroutine.
                    yield return new WaitForSeconds(1.0f);
                }

                gameObject.SetActive(false);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            RocketFrame frame = collision.gameObject.GetComponentInParent<RocketFrame>();
            // Stunned players are ignored, so a frozen player is not punished again while the stun
            // lasts; only the first contact point is used.
            if (frame != null && frame.Player != null && !frame.Player.IsStunned())
            {
                PunishPlayer(frame, collision.contacts[0].point);
            }
        }

        private void PunishPlayer(RocketFrame frame, Vector3 impactPoint)
        {
            if (frame != null)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, frame.Player.AvatarInfo.AvatarID, false);

                // Points diagonally away from the barrier on a random horizontal side, e.g. an
                // upper limiter gives (1, -1, 0) or (-1, -1, 0), normalized to length 1 before
                // scaling.
                Vector3 pushDir = Random.value > 0.5f ? new Vector3(1, m_IsUpperLimiter ? -1 : 1, 0) : new Vector3(-1, m_IsUpperLimiter ? -1 : 1, 0);

                if (m_PushPlayer)
                {
                    // The torque sign is random and independent of the push side.
                    frame.AddForceOverTime(pushDir.normalized * m_PlayerPushForce, m_PlayerTorqueForce * (Random.value > 0.5f ? 1 : -1), 0, m_PlayerForceDuration);
                }
                else
                {
                    if (m_FreezePlayer && frame.Player.CanFreeze())
                    {
                        frame.cachedRigidbody.velocity = Vector3.zero;
                        frame.ShowFrozenEffect();
                        frame.Player.Stun(true, RocketRules.Instance.StunDuration);
                    }
                }

                // The mass change applies whether the player was pushed or frozen.
                if (m_ChangeMass)
                {
                    frame.ChangeMass(m_MassChangeFactor); // make frame lighter
                }

                ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_LAZERHIT, impactPoint, -Vector3.forward, -1f, false, null, false);

                AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);
            }
        }
    }
}
