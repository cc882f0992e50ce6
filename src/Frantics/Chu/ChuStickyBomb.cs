/*
 * Sticky bomb that spins in place until a player on the GamePlayer layer who can hold it enters
 * its trigger, then sticks to that player's left hand and arms. While it is attached and counting,
 * Update adds frame time and explodes it once m_TimeToExplode is reached, killing the holder. A
 * FuseCutter boost on the holder stops the countdown and fuse effects. Release and Defuse detach
 * the bomb, and Defuse also throws it away with physics and blows it up shortly after. Each new
 * holder's Guid is recorded for a trophy check.
 */
using GalvoNor;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Frantics.Chu;
using Frantics.Core;
using LansaRex.Trophies;
using Frantics.Boosts;
using GalvoNor.Audio;

namespace Frantics.Chu
{
    public class ChuStickyBomb : BaseGameObject
    {
        public GameObject m_Explosion;


        [HeaderAttribute("Explosion")]
        [SerializeField]
        private float m_TumbleRadius = 2.0f;
        [SerializeField]
        private float m_TumbleTimeMax = 4.0f;

        [SerializeField]
        private float m_TimeToExplode = 5.0f;

        [SerializeField]
        private float m_RotationRate = 0.5f;

        [SerializeField]
        private GameObject m_FuseParticles;

        private ChuPlayer m_AttachedPlayer;

        [SerializeField]
        private GameObject m_Smoke;

        /// <summary>
        /// Set on each attach and cleared by the next Update while attached, so a second
        /// AttachToPlayer in the same frame is refused.
        /// </summary>
        private bool b_AttachCooldownActive = false;

        private bool b_ExplodeCoutdownActive = true;

        [SerializeField]
        private Animator m_Animator;

        /// <summary>
        /// Seconds spent armed and counting while attached. It is never reset, so a bomb passed to
        /// another player keeps its elapsed time.
        /// </summary>
        private float m_Timer;
        private bool b_Defused;

        private bool b_Armed;

        private HashSet<string> m_AttachedHistory = new HashSet<string>();

        private AudioClipHandle m_FuseSoundSource;

        void OnTriggerEnter(Collider col)
        {
            if (b_Defused)
            {
                return;
            }

            if (col.gameObject.tag != "Player")
            {
                return;
            }

            if (col.gameObject.layer != LayerMask.NameToLayer("GamePlayer"))
            {
                return;
            }

            ChuPlayer player = col.gameObject.GetComponent<ChuPlayer>();

            // The current holder is ignored, so the bomb does not re-stick to the player already
            // carrying it.
            if (player != null && player != m_AttachedPlayer && player.CanHoldBomb)
            {
                // The trigger collider is switched off before attaching, so no further contacts
                // arrive while the bomb is on a hand.
                GetComponent<Collider>().enabled = false;
                AttachToPlayer(player);
            }

        }

        public void AttachToPlayer(ChuPlayer player)
        {
            if (b_AttachCooldownActive)
            {
                D.GameLog("Sticky reattach refused");
                return;
            }

            b_AttachCooldownActive = true;

            D.GameLog("Sticky bomb attached to " + player.PlayerID);
            m_AttachedPlayer = player;
            // Parented to the hand with zero offset and a fixed 225-degree X tilt so it moves with
            // the avatar.
            cachedTransform.SetParent(m_AttachedPlayer.AvatarView.LeftHandTop);
            cachedTransform.localPosition = Vector3.zero;
            cachedTransform.localRotation = Quaternion.Euler(225, 0, 0);
            m_AttachedPlayer.AttachStickyBomb(true, this);

            if (!m_AttachedHistory.Contains(player.Guid))
            {
                m_AttachedHistory.Add(player.Guid);

                // Checked only when a Guid is first added. The trophy unlocks at the moment the
                // set reaches the player count and every network player is human.
                if (m_AttachedHistory.Count == FlowManager.Instance.PlayerCount)
                {
                    var allHumanPlayers = Frantics.Core.MyNetworkManager.Instance.GetPlayers(true, true).All(p => !p.IsControlledByAI);
                    if (allHumanPlayers)
                    {
                        TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.CHALLENGE_CHUTOOBOMB);
                    }

                }
            }

            SetBombArmed();
        }

        /// <summary>
        /// Any solid collision asks for an explosion, but Explode returns early unless the bomb is
        /// armed.
        /// </summary>
        void OnCollisionEnter(Collision colInfo)
        {
            D.GameLog("Sticky bomb collided with : " + colInfo.gameObject.name);
            Explode();
        }

        public void SetBombArmed()
        {
            b_Armed = true;

            // This needs an attached player, so SetBombArmed must only be called after
            // m_AttachedPlayer is set.
            if (m_AttachedPlayer.HasTypeOfBoost(BoostType.FuseCutter))
            {
                if (m_FuseParticles)
                {
                    m_FuseParticles.SetActive(false);
                }

                b_ExplodeCoutdownActive = false;

                if (m_Animator != null)
                {
                    m_Animator.ResetTrigger("Flash");
                    m_Animator.SetTrigger("Idle");
                }

                m_FuseSoundSource = AudioClipHandle.ReleaseHandle(m_FuseSoundSource);
            }
            else
            {
                if (m_FuseParticles)
                {
                    m_FuseParticles.SetActive(true);
                }

                // The fuse sound starts only when no handle is held, so re-arming on a new holder
                // does not stack a second sound.
                if (m_FuseSoundSource == null)
                {
                    D.GameLog("Play fuse sound");
                    m_FuseSoundSource = AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOMB_FUSE);
                }


                b_ExplodeCoutdownActive = true;

                if (m_Animator != null)
                {
                    m_Animator.ResetTrigger("Idle");
                    m_Animator.SetTrigger("Flash");
                }

            }

        }

        public void Release()
        {
            b_Armed = true;
            m_AttachedPlayer = null;
            cachedTransform.SetParent(null);
        }

        public void Defuse()
        {
            b_Defused = true;
            b_Armed = true;
            m_AttachedPlayer = null;
            cachedTransform.SetParent(null);

            Rigidbody rb = cachedGameObject.AddComponent<Rigidbody>();
            rb.useGravity = true;

            // The random direction is tilted upward by adding three units of up before
            // normalising, then scaled to a speed of 2. Six units of forward speed are added on
            // top, so the bomb mostly flies forward.
            rb.AddForce((Random.onUnitSphere + Vector3.up * 3).normalized * 2 + Vector3.forward * 6, ForceMode.VelocityChange);
            rb.AddTorque(Random.onUnitSphere * Random.Range(3f, 5f), ForceMode.VelocityChange);

            cachedGameObject.AddComponent<BoxCollider>();
            // The new BoxCollider lets a collision call Explode early; otherwise the delayed call
            // below does it after 1.8 seconds.
            cachedGameObject.layer = LayerMask.NameToLayer("GroundOnlyCollision");

            Invoke("Explode", 1.8f);

        }

        public void Explode()
        {
            if (!b_Armed)
            {
                return;
            }

            // Without an explosion prefab the bomb is only destroyed, and the holder is not
            // killed.
            if (m_Explosion != null)
            {
                GameObject Explosion = (GameObject)Instantiate(m_Explosion, transform.position, Quaternion.identity);
                // The explosion takes the bomb's parent, which is the holder's hand while
                // attached, so it moves with that player.
                Explosion.transform.parent = transform.parent;

                AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOMB_EXPLOSION);
                m_FuseSoundSource = AudioClipHandle.ReleaseHandle(m_FuseSoundSource);

                // Kill if attached
                if (m_AttachedPlayer != null)
                {
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, m_AttachedPlayer.AvatarInfo.AvatarID);
                    m_AttachedPlayer.AttachExplosion(Explosion);
                    m_AttachedPlayer.DetachStickyBomb();
                    m_AttachedPlayer.KillByStickyBomb();

                    if (m_Smoke != null)
                    {
                        // The smoke is moved onto the player before the bomb is destroyed below,
                        // so it outlives the bomb.
                        m_Smoke.SetActive(true);
                        m_AttachedPlayer.AttachSmoke(m_Smoke);
                        m_Smoke.transform.SetParent(m_AttachedPlayer.transform);
                        m_Smoke.transform.localPosition = Vector3.zero;
                        m_Smoke.transform.localScale = Vector3.one;
                    }
                }
            }

            Destroy(gameObject);
        }


        void Update()
        {
            if (m_AttachedPlayer != null)
            {
                if (b_AttachCooldownActive)
                {
                    b_AttachCooldownActive = false;
                }

                if (b_Armed && b_ExplodeCoutdownActive)
                {
                    m_Timer += Time.deltaTime;

                    if (m_Timer >= m_TimeToExplode)
                    {
                        Explode();
                    }
                }
            }
            else
            {
                // A defused bomb is left to its physics. Otherwise it turns 360 × m_RotationRate
                // degrees per second, which is 180 with the default 0.5.
                if (!b_Defused)
                {
                    // Bomb only turn if not defused
                    cachedTransform.Rotate(Vector3.up, 360 * m_RotationRate * Time.deltaTime);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // This also covers destruction without an explosion, so the fuse sound handle is
            // released either way.
            m_FuseSoundSource = AudioClipHandle.ReleaseHandle(m_FuseSoundSource);
        }
    }
}
