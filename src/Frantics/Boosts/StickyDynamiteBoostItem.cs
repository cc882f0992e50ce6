/*
 * Bomb boost that passes between players by touch and explodes on whoever holds it when its
 * countdown ends. Init sizes the collider and visuals. After that, each eligible contact moves the
 * bomb to the touching player and calls SetBombArmed. That call restarts the hand-off timer and
 * either lights the fuse or, when the holder has a FuseCutter, halts the countdown.
 * ShouldCountdown gates the base timer on that state, TimerExpired calls Explode, and Update
 * counts time since the last hand-off and spins the bomb while nobody holds it.
 */
using UnityEngine;
using DG.Tweening;
using GalvoNor.Audio;
using Frantics.PlayerComponents;

namespace Frantics.Boosts
{
    public class StickyDynamiteBoostItem : BoostItem
    {
        // params
        [SerializeField] private float m_RotationRate = 0.5f; //turns per second while not attached
        [SerializeField] private GameObject m_Explosion;
        [SerializeField] private GameObject m_FuseParticles;
        [SerializeField] private GameObject m_Smoke;
        [SerializeField] private Animator m_Animator;

        [SerializeField] private float m_HandOffMinDuration = 1.0f;

        private bool b_Defused = false;
        private bool b_Armed = false;
        /// <summary>
        /// Starts true, so the countdown is allowed until SetBombArmed finds a FuseCutter.
        /// </summary>
        private bool b_ExplodeCoutdownActive = true;
        
        private AudioClipHandle m_FuseSoundSource;

        /// <summary>
        /// Seconds since the last SetBombArmed. It grows in Update even while the bomb is unheld,
        /// and a touch only transfers the bomb once it exceeds m_HandOffMinDuration.
        /// </summary>
        private float m_HandOffDuration;

        [SerializeField] private Transform m_Visuals;

        public override BoostType ItemType { get { return BoostType.Dynamite; } }

        public bool Armed
        {
            get { return b_Armed; }
        }

        public void Init(float colliderRadius, float visualsSize, float duration, float handOffMinDuration, AvatarItemAttacher.AttacherConfig overrideAttachConfig)
        {
            var collider = GetComponent<SphereCollider>();
            if (collider)
            {
                collider.radius = colliderRadius;
            }

            m_DurationOfEffect = duration;
            m_OverrideAttachConfig = overrideAttachConfig;
            m_HandOffMinDuration = handOffMinDuration;
            
            // Every visual gets the override attach config as well as the bomb itself, so they all
            // use the same placement.
            foreach (var visual in VisualsList)
            {
                visual.Config = overrideAttachConfig;
            }

            if (m_Visuals)
            {
                // Visuals start at zero and grow to visualsSize over the same span as the hand-off
                // lockout, for example 1 s with the default. The InExpo ease puts most of the
                // growth near the end.
                m_Visuals.transform.localScale = Vector3.one * 0;
                D.GameLog(("handOffMinDuration: " + handOffMinDuration));
                
                m_Visuals.DOScale(Vector3.one * visualsSize, handOffMinDuration).SetEase(Ease.InExpo);
           }

        }

        void OnTriggerEnter(Collider other)
        {
            if (b_Defused)
                return; // do nothing if bomb has been defused
            
            if (other.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                ServerPlayer player = other.gameObject.GetComponentInParent<ServerPlayer>();
                // Rejects players who already hold either dynamite type, dead players, and any
                // touch that comes within the lockout window after the previous hand-off.
                if (player != null
                    && !player.HasTypeOfBoost(BoostType.Dynamite) 
                    && !player.HasTypeOfBoost(BoostType.Chu_Dynamite_FinalGame)
                    && player.IsAlive
                    && m_HandOffDuration > m_HandOffMinDuration) // avoid the immediate transfer back after bringing in
                {
                    // When held, the grin plays for the receiving player's avatar, and the bomb is
                    // removed from its current holder before being attached to the new one.
                    if (IsAttached)
                    {
                        AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, player.AvatarInfo.AvatarID);
                        
                        m_ServerPlayer.RemoveBoost(this, false);
                    }
                    player.AttachBoost(this);
                    
                    // Arming after every successful transfer restarts the lockout timer for the
                    // next hand-off.
                    SetBombArmed();
                    
                }
            }
        }

        public void SetBombArmed()
        {
            b_Armed = true; // bomb is attached and will explode when it reaches zero.

            // Resetting here restarts the lockout: with m_HandOffMinDuration at 1 s, nobody can
            // take the bomb for just over a second.
            m_HandOffDuration = 0f;

            // m_ServerPlayer is dereferenced without a check, so it must be non-null whenever the
            // bomb is armed.
            if (m_ServerPlayer.HasTypeOfBoost(BoostType.FuseCutter))
            {
                // FuseCutter boost prevents countdown started
                m_FuseParticles.SetActive(false);
                b_ExplodeCoutdownActive = false;
                if (m_Animator != null)
                {
                    m_Animator.ResetTrigger("Flash");
                    m_Animator.SetTrigger("Idle");
                }

                StopFuseSound();
                return;
            }
            else
            {
                // No FuseCutter boost counts down as normal
                m_FuseParticles.SetActive(true);
                // The looping fuse sound starts only when no handle is held, so re-arming on each
                // hand-off does not stack fuse loops.
                if (m_FuseSoundSource == null)
                {
                    D.CoreLog("Play fuse sound");
                    m_FuseSoundSource = AudioHelper.PlayAudio(new GlobalAudioManager.PlayConfig() {SoundID = AudioList.Get(AudioList.Sounds.GEN_BOMB_FUSE), Loop = true});
                }

                b_ExplodeCoutdownActive = true;
                if (m_Animator != null)
                {
                    m_Animator.ResetTrigger("Idle");
                    m_Animator.SetTrigger("Flash");
                }
            }
        }

        public void StopFuseSound()
        {
            // Stores the value ReleaseHandle returns, which is what the null check in SetBombArmed
            // tests later.
            m_FuseSoundSource = AudioClipHandle.ReleaseHandle(m_FuseSoundSource);
        }

        public override void AttachedToPlayer(ServerPlayer player, bool resetTimer = false)
        {
            base.AttachedToPlayer(player, resetTimer);

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SCAREDFALL, player.AvatarInfo.AvatarID);
        }

        public void Explode()
        {
            // Remove fuse audio as soon as possible with regardless of armed status
            StopFuseSound();

            // Fuse audio stops even for an unarmed bomb, but only an armed bomb spawns the
            // explosion and smoke.
            if (!b_Armed)
            {
                return;
            }

            if (m_Explosion != null)
            {
                Instantiate(m_Explosion, transform.position, Quaternion.identity);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOMB_EXPLOSION);
                StopFuseSound();

                // Smoke
                if (m_ServerPlayer != null)
                {
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, m_ServerPlayer.AvatarInfo.AvatarID);

                    // The smoke is reparented to the holder so it follows them, reset to their
                    // origin at unit scale, and destroyed after 10 seconds.
                    var goSmoke = m_Smoke;
                    if (goSmoke != null)
                    {
                        goSmoke.SetActive(true);
                        goSmoke.transform.SetParent(m_ServerPlayer.transform);
                        goSmoke.transform.localPosition = Vector3.zero;
                        goSmoke.transform.localScale = Vector3.one;

                        Destroy(goSmoke, 10.0f);
                    }
                }
            }
        }

        protected override bool ShouldCountdown()
        {
            // Returns true only while the bomb is held, armed and not halted by a FuseCutter.
            bool returnValue = m_ServerPlayer != null ? b_Armed && b_ExplodeCoutdownActive : false; // add Armed here to delay countdown until Armed
            return returnValue;
        }

        protected override void TimerExpired()
        {
            // Explodes before the base expiry handling runs.
            Explode();
            base.TimerExpired();
        }

        protected override void Update()
        {
            base.Update();

            m_HandOffDuration += Time.deltaTime;

            if (m_ServerPlayer == null && !b_Defused)
            {
                // Spins at m_RotationRate turns per second: 0.5 gives 180 degrees per second, or 3
                // degrees per frame at 60 fps.
                cachedTransform.Rotate(Vector3.up, 360f * m_RotationRate * Time.deltaTime);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the looping fuse sound so it does not outlive the destroyed bomb.
            StopFuseSound();
        }
    }
}
