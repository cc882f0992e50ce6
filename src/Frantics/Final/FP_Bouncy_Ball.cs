/*
 * A final-game player that moves as a bouncing ball. Each landing reflects the last physics step's
 * movement about the contact normal and relaunches the ball upward at a clamped speed. The action
 * button starts a straight-down dive. Diving waits for a lock timer set on each bounce. Landing,
 * being hit, leaving free movement or certain bounce states cancel it. While diving, the drop
 * effect shader runs and the ball knocks away players beneath it. FixedUpdate records the position
 * delta used for the reflection. Several state hooks keep the animator's vertical velocity
 * parameter and triggers in step.
 */
using UnityEngine;
using System.Collections.Generic;
using Frantics;
using Frantics.Avatars;

namespace Frantics.Final
{
    public class FP_Bouncy_Ball : FinalPlayer
    {
        [Header("Asset references")]
        [SerializeField]
        List<Material> m_BallMaterials;
        [Header("Scene references")]
        [SerializeField]
        Renderer m_DropEffectRenderer;
        [SerializeField]
        Animator m_BallAnimator;

        /// <summary>
        /// Set when the hitting-ground animation fires during a descent and cleared on each bounce,
        /// so the trigger fires at most once per fall.
        /// </summary>
        bool m_HasTriggeredHittingGround;

        /// <summary>
        /// Position change over one physics step, a distance rather than a per-second velocity;
        /// only its direction matters when reflecting.
        /// </summary>
        Vector3 m_LastVelocity;
        Vector3 m_LastPos;

        Vector3 m_LastBodyVelocity;

        /// <summary>
        /// Time before which the action can't start a dive; each bounce pushes it
        /// BouncyUpwardsDropForceLockDuration ahead.
        /// </summary>
        float m_UpwardsDropForceLockTimer;
        /// <summary>
        /// True while diving; it drives the forced downward velocity, the bump on collision and the
        /// drop shader.
        /// </summary>
        bool m_IsDropButtonDown;

		[SerializeField, Header("---Audio")] float m_GroundBounceSoundCooldown = 0.1f;		
		[SerializeField] float m_MinSpeedForGroundBounceSound = 2f;
		float m_GroundBounceSoundTimer;

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();
            // Replaces the inherited stun duration with the bouncy-specific one.
            m_StunDuration = FinalRules.Instance.BouncyStunnedOnHitDuration;
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // Taken after base.FixedUpdate, so it captures movement since the previous physics
            // step.
            m_LastVelocity = transform.position - m_LastPos;
            m_LastPos = transform.position;

            if (CurrentState == EPlayerState.FREE_MOVING)
            {
                if (m_IsDropButtonDown)
                {
                    // While diving, velocity is overwritten every physics step, which removes any
                    // horizontal motion.
                    cachedRigidbody.velocity = new Vector3(0f, -FinalRules.Instance.BouncyDropSpeed, 0f);
                }
                // Vertical speed as a fraction of the maximum; for example -10 with MaxVelocity.y
                // 20 gives -0.5.
                SetAnimationParameter("BOUNCY_YVelocity", cachedRigidbody.velocity.y / m_PlayerMovementController.MaxVelocity.y);
            }
        }

        void LateUpdate()
        {
            m_LastBodyVelocity = cachedRigidbody.velocity;
        }

        public override void ApplyHit(Vector3 impulse, Vector3 contactPoint, AudioList.Sounds customHitSound = AudioList.Sounds.GEN_HIT, ParticleList.ParticleSystems customParticles = ParticleList.ParticleSystems.NONE, bool playHurtSound = true)
        {
            base.ApplyHit(impulse, contactPoint, customHitSound, customParticles, playHurtSound);

            // If the base hit didn't leave the ball incapacitated, it is stunned and any dive is
            // cancelled.
            if (!IsIncapacitated)
            {
                SetStunned();
                SetDropping(false);
            }
        }

        public override void Reset()
        {
            // Reactivated before base.Reset because dying on the last life deactivates it.
            m_BallAnimator.gameObject.SetActive(true);
            base.Reset();
            if(m_BallAnimator.GetComponent<Renderer>())
            {
                m_BallAnimator.GetComponent<Renderer>().enabled = true;
                // Each reset picks a random ball material from m_BallMaterials.
                m_BallAnimator.GetComponent<Renderer>().sharedMaterial = m_BallMaterials.Random();

                foreach(var renderer in GetComponentsInChildren<PlayerColoredRenderer>())
                {
                    // Recolouring is skipped while no player data is assigned.
                    if (PlayerData)
                    {
                        renderer.SetPlayer(PlayerData);
                    }
                }
            }
                
            SetAnimationParameter("BOUNCY_YVelocity", 0f);
            MaterialPropertyChanger.Instance.SetFloat(m_DropEffectRenderer, "_Speed", 0f);
        }

        public void NearbyGroundDetected()
        {
            if (CurrentState == EPlayerState.FREE_MOVING)
            {
                // Only while falling, and only once per fall thanks to the flag.
                if (cachedRigidbody.velocity.y < 0 && !m_HasTriggeredHittingGround)
                {
                    SetAnimationTrigger("BOUNCY_HittingGround");
                    m_HasTriggeredHittingGround = true;

                    // The ball's own squash animation plays only for landings faster than the
                    // configured minimum.
                    if(Mathf.Abs(cachedRigidbody.velocity.y) > FinalRules.Instance.BouncyMinYVelocityForGroundAnimation)
                    {
                        m_BallAnimator.SetTrigger("HittingGround");
                    }
                }
            }
        }

        protected override void SpecificFinalAction()
        {
            // Pressing the action starts a dive only after the post-bounce lock has expired.
            if (Time.time > m_UpwardsDropForceLockTimer)
            {
                SetDropping(true);
            }
        }

        void SetDropping(bool dropping)
        {
            // A dead ball keeps its current dive state.
            if (CurrentState == EPlayerState.DEAD)
                return;
            // Sounds play only on the change from not diving to diving, so repeated presses don't
            // replay them.
            if(dropping && !m_IsDropButtonDown)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_GREATJUMP, AvatarInfo.AvatarID, false);
				AudioHelper.PlayAudio(AudioList.Sounds.FINAL_BALLOONDASH);   
            }
            m_IsDropButtonDown = dropping;
            MaterialPropertyChanger.Instance.SetFloat(m_DropEffectRenderer, "_Speed", dropping ? 2 : 0f);            
        }

        protected override void OnCollisionWithOtherPlayerEnter(FinalPlayer otherPlayer)
        {
            base.OnCollisionWithOtherPlayerEnter(otherPlayer);
            // Bumping works only mid-dive.
            if (m_IsDropButtonDown)
            {
                Vector3 heading = otherPlayer.cachedTransform.position - cachedTransform.position;
                heading.Normalize();
                // The other player must lie within BouncyBumpMaxAngle of straight down; one
                // directly underneath gives 0 degrees.
                if (Vector3.Angle(heading, Vector3.down) < FinalRules.Instance.BouncyBumpMaxAngle)
                {
                    otherPlayer.ApplyHit(heading * FinalRules.Instance.BouncyBumpForce, otherPlayer.cachedTransform.position, AudioList.Sounds.GEN_HIT);
                }
            }
        }

        protected override void OnFreeMovingEnter(GalvoNor.FSMState fromState)
        {
            base.OnFreeMovingEnter(fromState);
        }

        protected override void OnFreeMovingExit(GalvoNor.FSMState to)
        {
            base.OnFreeMovingExit(to);
            SetDropping(false);
        }

        protected override void OnJustTouchedGround(Collision c)
        {
            base.OnJustTouchedGround(c);
            BouncingAtGround(c);
        }
        
        void BouncingAtGround(Collision collision)
        {
            // A winner or incapacitated ball lands without bouncing and any dive ends.
            if(HasWonGame)
            {
                SetDropping(false);
                return;
            }

            if (IsIncapacitated)
            {
                SetDropping(false);
                return;
            }
            if (CurrentState == EPlayerState.DEAD)
                return;

            // Holds the full speed, not just the vertical part; it sets the bounce strength and
            // the bounce sound threshold.
            float previousYSpeed = cachedRigidbody.velocity.magnitude;

            // Only the first contact point is considered.
            ContactPoint cp = collision.contacts[0];
            Vector3 normal = cp.normal;

            // On gameplay ground, if a downward ray from one unit above hits ground, the normal
            // becomes straight up, so the reflection only flips the vertical movement.
            if (cp.otherCollider.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
            {
                D.GameLog("FP_Bouncy: Contact normal Ground = " + normal.ToString());
                bool hit = Physics.Raycast(cachedTransform.position + Vector3.up, Vector3.down, FinalRules.Instance.BouncyRayLength, 1 << LayerMask.NameToLayer("GameplayGround"));
                if (hit)
                {
                    normal = Vector3.up;
                    D.GameLog("FP_Bouncy: Corrected Normal");
                }
            }

            // Normalized, so this is zero when the ball didn't move during the last step; that
            // case falls back to straight up below.
            Vector3 refl = Vector3.Reflect(m_LastVelocity, normal).normalized;

			if(Time.time > m_GroundBounceSoundTimer && previousYSpeed > m_MinSpeedForGroundBounceSound)
			{
				m_GroundBounceSoundTimer = Time.time + m_GroundBounceSoundCooldown;
				AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_BOUNCE_GROUND);
			}

            // The dive lock restarts on every bounce that gets this far, even when no upward
            // launch follows.
            m_UpwardsDropForceLockTimer = Time.time + Final.FinalRules.BouncyUpwardsDropForceLockDuration;

            if (refl == Vector3.zero)
                refl = Vector3.up;

            // Example: speed 3 with a minimum bounce speed of 5 gives a vector of length 5 along
            // the reflection.
            Vector3 target_normal = refl * Mathf.Max(previousYSpeed, Final.FinalRules.BouncyMinimumBounceSpeed);

            // Only upward reflections relaunch the ball; otherwise physics keeps its current
            // velocity.
            if (target_normal.y > 0f)
            {
                // Only the vertical part is clamped; with limits 5 and 15, a y of 20 becomes 15
                // while x and z are kept.
                target_normal.y = Mathf.Clamp(target_normal.y, Final.FinalRules.BouncyMinimumBounceSpeed, Final.FinalRules.BouncyMaximumBounceSpeed);
                cachedRigidbody.velocity = target_normal;
                var current_position = cachedRigidbody.position;
                // Keeps the ball at least 0.03 above the collided object's transform origin.
                if (current_position.y < (collision.transform.position.y + 0.03f))
                {
                   current_position.y = collision.transform.position.y + 0.03f;
                }
                cachedRigidbody.position = current_position;
            }
            SetDropping(false);
            m_HasTriggeredHittingGround = false;
        }

        protected override void OnDeadEnter(GalvoNor.FSMState fromState)
        {
            base.OnDeadEnter(fromState);
            // On the last life the ball visuals and drop shader are switched off; Reset turns the
            // ball back on.
            if(NumberOfLives <= 1)
            {
                MaterialPropertyChanger.Instance.SetFloat(m_DropEffectRenderer, "_Speed", 0f);
                m_BallAnimator.gameObject.SetActive(false);
            }
            SetAnimationParameter("BOUNCY_YVelocity", 0f);
        }

        protected override void OnIdleEnter(GalvoNor.FSMState fromState)
        {
            base.OnIdleEnter(fromState);
            SetAnimationParameter("BOUNCY_YVelocity", 0f);
        }

        protected override string GetTrigger_Idle()
        {
            return "BOUNCY_Idle";
        }
        protected override string GetTrigger_WalkSkidding()
        {
            return null;
        }
        protected override string GetTrigger_Tumble()
        {
            return "BOUNCY_Stunned";
        }
        protected override string GetTrigger_BrakeInAir()
        {
            return null;
        }
        protected override string GetTrigger_BumpedInto()
        {
            return null;
        }

        protected override string GetTrigger_JumpStart()
        {
            return null;
        }
    }
}
