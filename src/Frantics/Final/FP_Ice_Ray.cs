/*
 * Gives a final-game player a freeze ray that freezes other players in a cone in front of it. A
 * timer advances only during free movement, and once it passes the reset duration the spread
 * particles show that the gun is ready. An action press fires only if the player is vulnerable,
 * free moving and grounded. On firing, it overlaps a sphere on the GamePlayer layer and freezes
 * each other FinalPlayer whose flat direction lies within the freeze angle of the flat forward. It
 * then resets the timer and plays the fire particles and sound.
 */
using UnityEngine;
using static AudioList;
using static ParticleList;
using LansaRex;
using GalvoNor;
using Frantics.Ice;
using Frantics.MiteMex;
using Frantics.Boosts;

namespace Frantics.Final
{
    public class FP_Ice_Ray : FinalPlayer
    {
        /// <summary>
        /// The boost is looked up again on each read and can be null, so callers check it before
        /// using it.
        /// </summary>
        private FinalIceBoostItem GunItem { get { return (FinalIceBoostItem)FindBoost(BoostType.Ice_FreezeRay_FinalGame); } }

        [SerializeField, Header("Gun")]
        private Vector3 m_Offset;
        [SerializeField]
        private GameObject m_GunSpreadParticlesPrefab;
        [SerializeField]
        private GameObject m_GunFireParticlesPrefab;
        private GameObject m_GunFireParticles;
        private GameObject m_GunSpreadParticles;

        private float m_Timer;

        /// <summary>
        /// A buffer for the non-allocating overlap query, created once in Awake. Hits beyond its
        /// 500 slots are not returned.
        /// </summary>
        private Collider[] m_OverlapColliders;

        #region Init

        protected override void Awake()
        {
            base.Awake();
            m_OverlapColliders = new Collider[500];
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            //spawn gun visuals
            m_GunSpreadParticles = GameObject.Instantiate(m_GunSpreadParticlesPrefab, VisualsRoot);
            m_GunSpreadParticles.transform.localPosition = new Vector3(0, 0.5f, 0);
            m_GunSpreadParticles.transform.localRotation = Quaternion.identity;

            m_GunFireParticles = GameObject.Instantiate(m_GunFireParticlesPrefab, VisualsRoot);
            m_GunFireParticles.transform.localPosition = new Vector3(0, 0.5f, 0);
            m_GunFireParticles.transform.localRotation = Quaternion.identity;

            //set angle of attached vfx to the same as the freeze check angle.
            ParticleSystem[] iceRayPs = m_GunSpreadParticles.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var ps in iceRayPs)
            {
                var shape = ps.shape;
                // Matching the particle cone to the freeze angle makes the visible spread show the
                // same angle the action tests.
                shape.angle = FinalRules.Instance.IceFreezeAngle;

                var main = ps.main;
                // The spread is tinted with the player's UI color.
                main.startColor = PlayerData.UIColor;
            }

            // The spread particles start hidden. OnFreeMovingUpdate turns them on once the gun is
            // ready.
            m_GunSpreadParticles.SetActive(false);
        }

        #endregion Init

        #region Action
        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            CheckForButtonPressBrakes();
#pragma warning restore 0612
            if (IsInvulnerable)
            {
                return;
            }

            if(CurrentState != FinalPlayer.EPlayerState.FREE_MOVING || m_IsStandingOnGround == false)
            {
                return;
            }

            // Fires only when the timer exceeds the reset duration and the gun boost exists and is
            // active.
            if(m_Timer > Final.FinalRules.IceGunResetDuration && GunItem && GunItem.gameObject.activeSelf)
            {
                int numOverlapColliders = Physics.OverlapSphereNonAlloc(transform.position, FinalRules.Instance.IceFreezeMaxDistance, m_OverlapColliders, 1 << LayerMask.NameToLayer("GamePlayer"));

                //foreach player
                for(int i = 0; i < numOverlapColliders; ++i)
                {
                    Rigidbody _rb = m_OverlapColliders[i].GetComponent<Rigidbody>();

                    // Skips colliders without a Rigidbody or FinalPlayer, and skips the shooter
                    // itself.
                    if(_rb != null && m_OverlapColliders[i].GetComponent<FinalPlayer>() != null && m_OverlapColliders[i].GetComponent<FinalPlayer>() != this)
                    {
                        Vector3 forward = cachedTransform.forward;
                        // Vertical parts are zeroed on both vectors so only the horizontal angle
                        // counts. For example, with a freeze angle of 30, a player 20 degrees off
                        // forward is frozen even if it stands higher.
                        forward.y = 0.0f;
                        forward.Normalize();
                        Vector3 playerRBDir = (_rb.position - cachedTransform.position);
                        playerRBDir.y = 0;
                        playerRBDir.Normalize();

                        //only freeze if inside angle
                        if (Vector3.Angle(forward, playerRBDir) < FinalRules.Instance.IceFreezeAngle)
                        {
                            FinalPlayer _fp = m_OverlapColliders[i].GetComponent<FinalPlayer>();
                            _fp.FreezePlayer();
                        }
                    }
                }

                // After the timer is reset, the next shot needs another full reset duration of
                // free movement.
                m_Timer = 0;

                //play vfx and sfx
                ParticleHelper.PlayParticleSystem(ParticleSystems.PRT_IMP_ICE, GunItem.transform.position + m_Offset, transform.forward);
                AudioHelper.PlayAudio(Sounds.FINAL_FREEZEGUN);

                //play gun shot
                ParticleSystem[] iceRayPs = m_GunFireParticles.GetComponentsInChildren<ParticleSystem>();
                foreach (var ps in iceRayPs)
                {
                    ps.Play();
                }
            }
        }
        #endregion Action

        #region Movement

        protected override void OnFreeMovingUpdate()
        {
            base.OnFreeMovingUpdate();
            // Time spent outside free movement does not advance the reload.
            m_Timer += Time.deltaTime;

            m_GunSpreadParticles.SetActive(m_Timer > Final.FinalRules.IceGunResetDuration);
        }

        protected override void OnFreeMovingExit(FSMState to)
        {
            base.OnFreeMovingExit(to);

            // Hides the ready indicator whenever free movement ends, even if the gun is loaded.
            m_GunSpreadParticles.SetActive(false);
        }

        #endregion Movement
    }
}
