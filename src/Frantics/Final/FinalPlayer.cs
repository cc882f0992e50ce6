/*
 * Runs the server-side avatar for the final game: a rigidbody player driven by a state machine
 * whose enter, update and exit callbacks are registered in Awake. Unity collision and trigger
 * callbacks report ground contact and special zones; these feed the jump, air-brake and landing
 * logic, while Update checks the death radius, scales friction by distance from the arena centre
 * and ticks the jump cooldown. Boosts, stun and freeze change movement-controller values, and
 * UnfreezePlayer and Reset restore them from defaults captured in Awake. Auction bids arrive as
 * global events filtered by Guid, and entering DEAD spends one of the player's lives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;
using Frantics.MiteMex;
using Frantics.Particles;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.Auction;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Final
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Collider))]
    public class FinalPlayer : ServerPlayer, IFinalSceneContextInjector
    {
        /// <summary>
        /// Replaced in Awake by the movement controller's configured acceleration. Reset writes
        /// this back, undoing any acceleration changes made during a round.
        /// </summary>
        private float m_DefaultAcceleration = 5f;

        // Primary State Control
        public enum EPlayerState
        {
            /// <summary>
            /// Numbering starts at 3, so FREE_MOVING is 4 and so on up to
            /// WAITING_FOR_DEATH_SEQUENCE at 11. The code in this class compares these members by
            /// name, never by number.
            /// </summary>
            IDLE = 3,
            FREE_MOVING,
            DEAD,
            AUCTION_BID,
            AUCTION_WIN,
            AUCTION_LOSE,
            INTRODUCTION,
            CELEBRATION,
            WAITING_FOR_DEATH_SEQUENCE
        }

        /// <summary>
        /// Copied into ClientState.PlayerType in OnPlayerInitialized.
        /// </summary>
        [SerializeField] protected FinalPlayerType m_PlayerType;

        public FinalClientState ClientState
        {
            // The cast throws if the base sync state is not a FinalClientState. CreateSyncState
            // below supplies that type.
            get { return (FinalClientState) BaseClientState; }
        }

        public override BaseClientState CreateSyncState()
        {
            return new FinalClientState();
        }

        /// <summary>
        /// Receives the rigidbody, collider, player id and jump settings in OnPlayerInitialized.
        /// Jump writes its JumpForce before raising the jump event.
        /// </summary>
        protected GenericPhysicsController m_PhysicsController;
        private Transform m_InitialParent;

        [SerializeField] [Header("Frozen")] private GameObject m_FrozenPrefab;

        /// <summary>
        /// Set by FreezePlayer and cleared by UnfreezePlayer. Together with m_IsStunned it forms
        /// IsIncapacitated.
        /// </summary>
        private bool m_IsFrozen;
        private GameObject m_FrozenVisuals;
        /// <summary>
        /// Absolute Time.time deadline. OnFreeMovingUpdate unfreezes once the clock passes it.
        /// </summary>
        private float m_FreezeTime;
        /// <summary>
        /// Captured once in Awake. Freeze scales from this value and unfreeze restores it, so
        /// repeated freezes do not compound.
        /// </summary>
        private float m_DefaultSpeedCoefficient;
        private float m_DefaultFriction;
        /// <summary>
        /// Multiplies the computed jump force. It is 1 normally and FrozenJumpForceMultiplier while
        /// frozen.
        /// </summary>
        private float m_JumpForceModifier = 1.0f;
        /// <summary>
        /// Set by the game-ended event or GameTimerFinished, and cleared in Reset. While set,
        /// landings skip their state handling and death leaves the client UI unchanged.
        /// </summary>
        private bool b_RoundEnded;

        // Local
        private Rigidbody m_Rigidbody;
        private Collider m_Collider;
        
        [SerializeField] [Header("Particles")] private GameObject m_SkiddingParticlesPrefab;
        /// <summary>
        /// Created once in Awake under the visual parent. It is then only toggled on and off, and
        /// destroyed in OnDestroy.
        /// </summary>
        private GameObject m_SkiddingParticles;

        [SerializeField] [Header("Auction")] private GameObject m_PaddlePrefab;
        /// <summary>
        /// Instantiated on the first AttachAuctionPaddles call and reused afterwards.
        /// </summary>
        private GameObject m_Paddle;

        /// <summary>
        /// Gates the brake performed by CheckForButtonPressBrakes when the action button is
        /// pressed.
        /// </summary>
        [Header("Braking")] [SerializeField] private bool ApplyBrakesWhenPressingButton = true;

        private bool m_InJumpZone;

        private bool b_JumpCooldownActive;
        private float m_JumpCooldownTimer;

        /// <summary>
        /// False after initialisation, Reset and entering the NoAirbreakZone trigger; true after
        /// leaving that trigger. Airbrake does nothing while this is false.
        /// </summary>
        private bool m_CanBreakInAir;
        /// <summary>
        /// Holds Time.time values in seconds. A value of 0 lets the next brake pass its cooldown
        /// immediately, unless the game has only just started.
        /// </summary>
        private float m_LastAirBrakeTimeStamp;
        private float m_LastButtonPressBrakeTimeStamp;

        /// <summary>
        /// Cleared by every button brake and set again by any frame of ground contact. When
        /// MustTouchGroundBetweenButtonPressBrakes is on, this limits the player to one button
        /// brake per airtime.
        /// </summary>
        private bool m_HaveTouchedGroundAfterBrake = true;

        protected bool m_IsStandingOnGround;
        /// <summary>
        /// Remembers which jump variant started, so the matching END trigger can be fired on
        /// landing.
        /// </summary>
        private string m_CurrentJumpAnimVariation = string.Empty;
        private Vector3 m_StartVisualOffset = Vector3.zero;
        /// <summary>
        /// Counts jumps made without touching ground. Each one raises the next jump's force. It is
        /// zeroed by ground contact, by a successful airbrake and by pressing jump outside the jump
        /// zone.
        /// </summary>
        private int m_SequentialJumpsCounter;

        /// <summary>
        /// Set by OnAirEnter and cleared by OnAirExit. Jump uses it to choose between starting an
        /// airborne phase and chaining another jump.
        /// </summary>
        protected bool m_IsJumping;
        private bool m_IsStunned;

        protected float m_StunDuration;
        protected float m_LastHitTime;

        protected bool m_InitialInvertState;
        private GenericCollisions m_GenericCollisions;
        /// <summary>
        /// Reset on entering DEAD. The first DEAD update sets it after playing the bottom-hit
        /// sound, so the sound plays once per death.
        /// </summary>
        private bool m_HasHitGroundAfterDeath;

        /// <summary>
        /// Kept so that a new stun, StopStunned or state exits can cancel the pending timer.
        /// </summary>
        private Coroutine m_StunnedCoroutine;
        private FranticsParticleSystem m_StunnedParticles;

        /// <summary>
        /// Multicast delegate invoked with the other player on each player-to-player collision. It
        /// is managed through ListenToCollision and StopListeningToCollision.
        /// </summary>
        private Action<FinalPlayer> m_OnCollisionWithOtherPlayer;

        [Header("Auction Stuff")] [SerializeField]
        private GameObject m_ExplosionEffect;

        /// <summary>
        /// Passed to DelayedCatapult together with m_ExplosionEffect.
        /// </summary>
        [SerializeField] private float m_ExplosionTime = 0.1f;

        /// <summary>
        /// Flipped on each Moonshine attach and forced false when Moonshine is removed or on Reset.
        /// </summary>
        private bool m_InfluencedByHotSauce;
        /// <summary>
        /// Held so a new death or leaving DEAD can stop a pending hide before it fires.
        /// </summary>
        private IEnumerator m_HidePlayerInPuffCR;


        #region BaseServerPlayer

        /// <summary>
        /// With onlyShowPhoto, the widget shows only the photo: no name, no crowns and never the
        /// waiting marker. Otherwise it shows name and crowns, and the waiting marker follows
        /// isWaitingForReady. A missing widget makes the call a no-op.
        /// </summary>
        public void ShowAvatarWidget(bool isWaitingForReady = false, bool onlyShowPhoto = false)
        {
            if (AvatarWidget != null)
            {
                AvatarWidget.ShowName = !onlyShowPhoto;
                AvatarWidget.AnimalMode = AnimalDisplayMode.Hidden;
                AvatarWidget.ShowPhoto = true;
                AvatarWidget.Mode = onlyShowPhoto ? DisplayMode.None : DisplayMode.Crowns;
                AvatarWidget.IsWaitingForReady = !onlyShowPhoto && isWaitingForReady;
            }
        }

        #endregion

        /// <summary>
        /// Scene context read by almost every member. Awake reads it right after the injection
        /// call, so it must be available by then.
        /// </summary>
        public FinalSceneContext Final { get; set; }

        /// <summary>
        /// When true, OnFreeMovingEnter returns before enabling movement, the arrow or the action
        /// button.
        /// </summary>
        public bool HasWonGame { get; set; }

        protected virtual float JumpForce
        {
            // Base jump force from the rules. Jump adds the sequential-jump bonus and the freeze
            // modifier on top of it.
            get { return FinalRules.Instance.JumpForce; }
        }

        public bool IsIncapacitated
        {
            // True while frozen or stunned. OnButtonDown ignores presses in this condition, and
            // bumps from other players push the player away.
            get { return m_IsFrozen || m_IsStunned; }
        }

        public int NumberOfLives
        {
            get { return PlayerData.NumberOfLives; }
            // The widget lookup only logs an error when the widget is missing. The new value is
            // stored either way, and no range check is applied.
            set
            {
                var avatarWidget = Final.ServerUI.GetPlayerAvatarWidget(PlayerData);

                if (avatarWidget == null)
                {
                    D.GameError("avatarWidget does not exists for player!: " + Guid);
                }

                PlayerData.NumberOfLives = value;
            }
        }

        public bool CanRespawn
        {
            // Always false during SKIP_GAME and CELEBRATE_WINNERS; otherwise it depends only on
            // remaining lives. Example: a player with 1 life who dies drops to 0 in OnDeadEnter,
            // so afterwards this returns false.
            get
            {
                var state = Final.GameState.CurrentState;

                if (state == FinalGameState.EFinalGameState.SKIP_GAME ||
                    state == FinalGameState.EFinalGameState.CELEBRATE_WINNERS) return false;


                return NumberOfLives > 0;
            }
        }

        /// <summary>
        /// Only settable inside this class. While true, ApplyHit ignores every hit.
        /// </summary>
        public bool IsInvulnerable { get; private set; }

        protected override void Awake()
        {
            // The base setup runs first, then context injection, because the lines after it read
            // Final and the movement controller.
            base.Awake();

            ((IFinalSceneContextInjector) this).Inject(gameObject);

            // Defaults are captured before anything in the round can change them. Reset,
            // RemoveBoost and UnfreezePlayer restore from these copies.
            m_DefaultAcceleration = m_PlayerMovementController.Acceleration;
            m_InitialInvertState = m_PlayerMovementController.InvertControls;

            m_Rigidbody = cachedRigidbody;
            cachedRigidbody.mass = OriginalMass;

            m_Collider = GetComponent<Collider>();
            m_PhysicsController = GetComponent<GenericPhysicsController>();

            m_GenericCollisions = cachedGameObject.GetComponent<GenericCollisions>();
            m_GenericCollisions.SetCollisionEffectScale(1f);

            m_InitialParent = transform.parent;

            // A false LessSlippery rule selects the more slippery material. The shared asset is
            // assigned here; Update later reads m_Collider.material, which makes Unity create a
            // per-collider copy, and OnDestroy destroys that copy.
            if (!FinalRules.Instance.LessSlippery)
                m_Collider.sharedMaterial = ((FinalServerSpecificAssets) Final.ServerSpecificAssets).MoreSlipperyPhysicMat;
            else
                m_Collider.sharedMaterial = ((FinalServerSpecificAssets) Final.ServerSpecificAssets).LessSlipperyPhysicMat;

            // The null guard keeps a second Awake-style initialisation from creating a duplicate
            // particle object.
            if (m_SkiddingParticles == null)
            {
                m_SkiddingParticles = Instantiate(m_SkiddingParticlesPrefab, m_VisualParent);
                m_SkiddingParticles.gameObject.SetActive(false);
            }

            m_DefaultSpeedCoefficient = m_PlayerMovementController.SpeedCoefficient;
            m_DefaultFriction = m_PlayerMovementController.Friction;

            // Every EPlayerState member is registered here. Several states pass null for their
            // update or exit callback.
            CreateState(EPlayerState.IDLE, null, OnIdleEnter, OnIdleExit);
            CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
            CreateState(EPlayerState.WAITING_FOR_DEATH_SEQUENCE, OnWaitingForDeathSequenceUpdate, OnWaitingForDeathSequenceEnter, OnWaitingForDeathSequenceExit);
            CreateState(EPlayerState.DEAD, OnDeadUpdate, OnDeadEnter, OnDeadExit);
            CreateState(EPlayerState.AUCTION_BID, null, OnAuctionBidEnter, null);
            CreateState(EPlayerState.AUCTION_WIN, null, OnAuctionWinEnter, null);
            CreateState(EPlayerState.AUCTION_LOSE, null, OnAuctionLoseEnter, null);
            CreateState(EPlayerState.INTRODUCTION, null, OnIntroductionEnter, OnIntroductionExit);
            CreateState(EPlayerState.CELEBRATION, null, OnCelebrationEnter, null);

            // Global listeners are removed again in OnDestroy so the event hub does not call into
            // a destroyed object.
            KNEvents.Instance.AddListener<FinalGameState.GameEndedEvent>(OnGameEnded);
            KNEvents.Instance.AddListener<BidMessageEvent>(OnPlayerPlaceBid);
        }

        protected override void OnDestroy()
        {
            D.CoreLog("FinalPlayer OnDestroy!");

            base.OnDestroy();

            // Unsubscribing mirrors the two AddListener calls in Awake.
            KNEvents.Instance.RemoveListener<FinalGameState.GameEndedEvent>(OnGameEnded);
            KNEvents.Instance.RemoveListener<BidMessageEvent>(OnPlayerPlaceBid);

            if (m_SkiddingParticles)
            {
                Destroy(m_SkiddingParticles);
                m_SkiddingParticles = null;
            }

            if (m_Collider != null)
            {
                // Destroys the collider's instanced material. That instance is created by Update's
                // friction writes and is not cleaned up automatically with the shared asset.
                Destroy(m_Collider.material);
                m_Collider.material = null;
            }
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // The stun length is reset from the rules on every initialisation. StunnedCR waits for
            // this duration.
            m_StunDuration = FinalRules.Instance.DefaultStunDuration;

            ClientState.PlayFinalGame = Final.SpecificGameState.FinalMode;
            ClientState.PlayerType = m_PlayerType;

            // Hands the physics controller this player's body and collider. OnlyJumpIfGrounded is
            // off because Jump performs its own ground test through IsInsideJumpZone.
            m_PhysicsController.PhysicsRigidbody = m_Rigidbody;
            m_PhysicsController.PhysicsCollider = m_Collider;
            m_PhysicsController.PlayerID = PlayerID;
            m_PhysicsController.CanJump = true;
            m_PhysicsController.OnlyJumpIfGrounded = false;
            m_PhysicsController.JumpForce = JumpForce;

            // Brake and ground bookkeeping start from a neutral state. Air braking stays disabled
            // until the player leaves a NoAirbreakZone trigger.
            m_InJumpZone = IsInsideJumpZone();
            m_CanBreakInAir = false;
            m_LastAirBrakeTimeStamp = 0f;
            m_LastButtonPressBrakeTimeStamp = 0f;
            m_HaveTouchedGroundAfterBrake = true;
            m_IsStandingOnGround = false;
            m_StartVisualOffset = m_VisualParent.localPosition;

            BaseClientState.UIState = FinalUIClientStates.AUCTION;
        }

        protected override void Update()
        {
            base.Update();

            // Idle, dead and waiting players skip the death check, the friction update and the
            // cooldown tick.
            if (CurrentState == EPlayerState.DEAD ||
                CurrentState == EPlayerState.IDLE ||
                CurrentState == EPlayerState.WAITING_FOR_DEATH_SEQUENCE)
                return;

            CheckAgainstDeathRadius();

            Vector2 vec2pos = new Vector2(cachedTransform.position.x, cachedTransform.position.z);
            // Friction depends on the horizontal distance from the world origin: the curve is
            // evaluated there and the result is clamped to 0..1. Example: at position (6, y, 8)
            // the distance is 10; if the curve gives 1.4 there, friction becomes 1.
            m_Collider.material.dynamicFriction =
                Mathf.Clamp01(FinalRules.Instance.DistanceToFrictionCurve.Evaluate(vec2pos.magnitude));

            // The timer only advances while the cooldown flag is set. ResetJumpCooldown clears
            // both the flag and the timer.
            if (b_JumpCooldownActive)
            {
                m_JumpCooldownTimer += Time.deltaTime;

                if (m_JumpCooldownTimer >= FinalRules.Instance.JumpCooldownTime)
                    ResetJumpCooldown();
            }
        }

        public override void DisableMovement()
        {
            base.DisableMovement();

            // Switches the animation to idle after the base class stops movement.
            SetAnimationTrigger(GetTrigger_Idle());
        }

        // Movement Skidding
        protected void StartSkidding()
        {
            // Also fired on entering FREE_MOVING and on landing from a jump. OnAirEnter stops the
            // particles again.
            SetAnimationTrigger(GetTrigger_WalkSkidding());

            if (m_SkiddingParticles != null)
                m_SkiddingParticles.SetActive(true);
        }

        protected void StopSkidding()
        {
            if (m_SkiddingParticles != null)
                m_SkiddingParticles.SetActive(false);
        }

        public override void BoostExpired(BoostItem item)
        {
            base.BoostExpired(item);
        }

        public override void AttachBoost(BoostItem boost, bool resetTimer = true)
        {
            // A second Moonshine first removes the existing one. That removal sets
            // m_InfluencedByHotSauce and InvertControls to false, so the toggle below starts from
            // that cleared value rather than stacking two flips.
            var boostFound = FindBoost(BoostType.Moonshine);

            if (boostFound)
            {
                if (boost.ItemType == BoostType.Moonshine)
                {
                    RemoveBoost(boostFound, true);
                }
            }

            base.AttachBoost(boost, resetTimer);

            if (boost.ItemType == BoostType.Moonshine)
            {
                // The flag and the controller inversion are toggled together on every Moonshine
                // attach.
                m_InfluencedByHotSauce = !m_InfluencedByHotSauce;
                m_PlayerMovementController.ToggleInvert();
            }
            
            if (boost.ItemType == BoostType.Earthquake)
            {
                // Casts 10 units down from one unit above the player and collects every collider
                // on the way. Each collider that carries a FinalGroundPart raises its own
                // earthquake event, so stacked parts are each affected.
                var hitInfos = Physics.RaycastAll(cachedTransform.position + Vector3.up, Vector3.down, 10);

                for (int i = 0; i < hitInfos.Length; i++)
                {
                    FinalGroundPart groundPart = hitInfos[i].collider.GetComponent<FinalGroundPart>();
                    
                    if (groundPart != null)
                    {
                        KNEvents.Instance.Raise(new Final_EarthquakeOnGroundPartEvent
                        {
                            GroundPart = groundPart
                        });
                    }
                }
            }
        }

        public override void RemoveBoost(BoostItem boost, bool destroyAfterRemoval = false)
        {
            base.RemoveBoost(boost, destroyAfterRemoval);

            // Removing Moonshine forces inverted controls off, independent of
            // m_InitialInvertState.
            if (boost.ItemType == BoostType.Moonshine)
            {
                m_InfluencedByHotSauce = false;
                m_PlayerMovementController.InvertControls = false;
            }
        }

        public virtual void ShowSabotageSelection()
        {
            // Switches the client to the DEAD UI state.
            ClientState.UIState = UIClientStates.DEAD;
        }

        private void OnGameEnded(FinalGameState.GameEndedEvent e)
        {
            // Both the game-end event and the timer only raise the flag; Reset is what clears it.
            b_RoundEnded = true;
        }

        public void GameTimerFinished()
        {
            b_RoundEnded = true;
        }

        public void OnButtonDown()
        {
            // Presses are dropped entirely while frozen or stunned, including the brake that
            // SpecificFinalAction would do.
            if (IsIncapacitated)
            {
                return;
            }

            SpecificFinalAction();
        }

        /// <summary>
        /// Subclass hook for the action button. The base behaviour only attempts a button brake.
        /// </summary>
        protected virtual void SpecificFinalAction()
        {
            CheckForButtonPressBrakes();
        }

        /// <summary>
        /// Each call stops any running stun coroutine before starting a new one, so a repeat stun
        /// restarts the full duration.
        /// </summary>
        public void SetStunned()
        {
            m_IsStunned = true;
            // Caps the player below maximum speed for the stun's length. StopStunned turns it back
            // on.
            m_PlayerMovementController.UseMaxSpeed = false;
            m_StunnedCoroutine = this.StopCoroutineSafely(m_StunnedCoroutine);
            m_StunnedCoroutine = StartCoroutine(StunnedCR());

            AudioHelper.PlayAudio(AudioList.Sounds.FINAL_DIZZY);
        }

        private void StopStunned()
        {
            // Also called on leaving FREE_MOVING and from Reset when no stun is active. It just
            // clears the flag, stops any particles and restores max speed.
            m_IsStunned = false;

            ParticleHelper.StopParticleSystem(m_StunnedParticles);
            m_StunnedParticles = null;

            m_StunnedCoroutine = this.StopCoroutineSafely(m_StunnedCoroutine);

            m_PlayerMovementController.UseMaxSpeed = true;
        }

        private IEnumerator StunnedCR()
        {
            // Any earlier stun particles are stopped before new ones are attached to the head
            // bone. This keeps a re-stun from stacking effects.
            ParticleHelper.StopParticleSystem(m_StunnedParticles);
            m_StunnedParticles = ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_DIR_CHESTNUT_STUN,
                Vector3.up, Vector3.right, -1f, true, AvatarView.HeadBone);

            // Waits m_StunDuration seconds, which OnPlayerInitialized sets to DefaultStunDuration.
            yield return new WaitForSeconds(m_StunDuration);

            StopStunned();
        }

        #region Brakes

        protected virtual void CheckForButtonPressBrakes()
        {
            // Three gates must all pass: the inspector switch, the button cooldown and, if the
            // rule requires it, a ground touch since the last brake. Example: with a 0.5 s
            // cooldown and a last brake at 10.0 s, a press at 10.3 s is ignored.
            if (ApplyBrakesWhenPressingButton)
            {
                if (Time.time - m_LastButtonPressBrakeTimeStamp > FinalRules.Instance.ButtonPressBrakeCooldown)
                {
                    if (m_HaveTouchedGroundAfterBrake || !FinalRules.Instance.MustTouchGroundBetweenButtonPressBrakes)
                    {
                        // The timestamp and the ground flag are updated before Airbrake runs. A
                        // press that passes here therefore uses up the brake even if Airbrake's
                        // own checks then do nothing.
                        m_LastButtonPressBrakeTimeStamp = Time.time;
                        m_HaveTouchedGroundAfterBrake = false;
                        Airbrake(false);
                    }
                }
            }
        }

        #endregion

        // Checking State Transitions
        protected virtual void OnJustTouchedGround(Collision colInfo)
        {
            // Landing particles depend only on impact speed, so they spawn even while dead, idle
            // or after the round ended.
            if (colInfo.relativeVelocity.magnitude > FinalRules.Instance.PlayerGroundParticlesVelocityThreshold)
            {
                SpawnGroundHitParticles();
            }

            if (CurrentState == EPlayerState.DEAD ||
                CurrentState == EPlayerState.IDLE ||
                b_RoundEnded)
                return;

            // Clears the air-brake cooldown, so the next airtime can brake immediately.
            m_LastAirBrakeTimeStamp = 0f;

            if (CurrentState == EPlayerState.FREE_MOVING)
            {
                // Animations
                ResetAnimationTrigger(GetTrigger_BrakeInAir());
                SetAnimationTrigger(GetTrigger_WalkSkidding());
            }

            // Only a landing that follows OnAirEnter fires the jump END trigger and restarts
            // skidding.
            if (m_IsJumping)
                OnAirExit();
        }

        protected virtual void OnStayingOnGround(Collision colInfo)
        {
            // Runs on every physics step in contact with ground. It re-arms the button brake in
            // any state, but idle players keep their jump counter.
            m_HaveTouchedGroundAfterBrake = true;

            if (CurrentState == EPlayerState.IDLE)
                return;

            m_SequentialJumpsCounter = 0;
        }

        protected virtual void OnLeavingGround(Collision colInfo)
        {
            // Only reached when OnCollisionExit's sphere cast still finds gameplay ground below
            // the player.
            D.GameLog("OnLeavingGround - player: " + PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            if (CurrentState == EPlayerState.DEAD)
                return;

            if (CurrentState == EPlayerState.IDLE)
                return;

            // Separation slower than 3 units per second is treated as jitter and does not start
            // the airborne phase.
            if (colInfo.relativeVelocity.magnitude > 3f)
                OnAirEnter();
        }

        private void SpawnGroundHitParticles()
        {
            // Plays the rules' ground-hit effect at the player's feet, pointing up. Called on hard
            // landings and on chained jumps.
            ParticleHelper.PlayParticleSystem(FinalRules.Instance.PlayerGroundHitParticles, cachedTransform.position,
                Vector3.up, 2f, false, null);
        }

        #region State Management
        
        protected virtual void OnIdleEnter(FSMState fromState)
        {
            D.GameLog("OnIdleEnter - fromState: " + (fromState != null ? fromState.name : "NONE") + ", player: " +
                      PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            // An idle player's phone shows the look-at-TV screen with the action button disabled.
            ClientState.UIState = UIClientStates.LOOK_AT_TV;
            ClientState.ActionButtonInteractable = false;

            cachedRigidbody.mass = OriginalMass;
            // Kinematic, zero velocity and frozen X/Z position pin the player in place. Camera
            // tracking starts at the end of this handler.
            cachedRigidbody.isKinematic = true;
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;

            cachedRigidbody.constraints =
                RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ |
                RigidbodyConstraints.FreezeRotation;
            m_PlayerMovementController.SetActive(false);
            ArrowIndicator.gameObject.SetActive(false);

            KNEvents.Instance.Raise(new BaseModularCameraController.TrackObjectEvent {obj = gameObject});
        }

        protected void OnIdleExit(FSMState to)
        {
            cachedRigidbody.isKinematic = false;
            // Leaving idle keeps only the rotation freeze, so the body moves physically again but
            // cannot tip over.
            cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }

        private void OnIntroductionEnter(FSMState fromState)
        {
            D.GameLog("OnIntroductionEnter - fromState: " + (fromState != null ? fromState.name : "NONE") + ", player: " +
                      PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            SetAnimationTrigger("Waiting");
            // The body is held kinematic for the introduction; OnIntroductionExit releases it.
            cachedRigidbody.isKinematic = true;
        }

        private void OnIntroductionExit(FSMState toState)
        {
            cachedRigidbody.isKinematic = false;
            ArrowIndicator.gameObject.SetActive(false);
        }
        
        private void OnCelebrationEnter(FSMState fromState)
        {
            D.GameLog("OnCelebrationEnter - fromState: " + (fromState != null ? fromState.name : "NONE") + ", player: " +
                      PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            // Stops the body in place so the dance animation plays without drift.
            cachedRigidbody.isKinematic = true;
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;

            SetAnimationTrigger(GetTrigger_Celebrate());
        }

        protected virtual void OnFreeMovingEnter(FSMState fromState)
        {
            D.GameLog("OnFreeMovingEnter - fromState: " + (fromState != null ? fromState.name : "NONE") +
                      ", player: " + PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            // A player who has already won stays passive: movement, the arrow and the action
            // button are left untouched.
            if (HasWonGame)
                return;

            ArrowIndicator.gameObject.SetActive(true);
            ClientState.UIState = UIClientStates.ACTION_BUTTON;

            // The button is only made interactable outside round 1 of the tutorial and when the
            // game is neither skipped nor ended. Example: tutorial round 1 leaves it as it was,
            // since nothing here sets it false.
            if (Final.Config.Mode != EGameMode.TUTORIAL || Final.GameState.CurrentRound > 1)
            {
                if (Final.GameState.CurrentState !=
                    FinalGameState.EFinalGameState.SKIP_GAME &&
                    Final.GameState.CurrentState !=
                    FinalGameState.EFinalGameState.MAIN_GAME_ENDED)
                    BaseClientState.ActionButtonInteractable = true;
            }

            m_PlayerMovementController.SetActive(true);

            cachedRigidbody.isKinematic = false;

            StartSkidding();
        }

        protected virtual void OnFreeMovingUpdate()
        {
            // Freeze expiry is only polled here, so a freeze set in another state ends when
            // FREE_MOVING exits or on Reset.
            if (m_IsFrozen && m_FreezeTime < Time.time)
            {
                UnfreezePlayer();
            }
        }

        protected virtual void OnFreeMovingExit(FSMState to)
        {
            // Stun and freeze are cleared on every exit, so they never carry into idle, death or
            // auction states.
            StopSkidding();

            ArrowIndicator.gameObject.SetActive(false);
            StopStunned();
            UnfreezePlayer();
        }

        protected virtual void OnWaitingForDeathSequenceEnter(FSMState fromState)
        {
            // Halts the player until the death sequence moves it on. Update also skips this state,
            // so the death radius is not checked while waiting.
            cachedRigidbody.isKinematic = true;
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;
        }

        protected virtual void OnWaitingForDeathSequenceUpdate()
        {
        }

        protected virtual void OnWaitingForDeathSequenceExit(FSMState to)
        {
        }

        protected virtual void OnAirEnter()
        {
            // Marks the airborne phase so the next landing fires the END trigger. It also clears
            // all triggers before choosing a random jump start.
            m_IsJumping = true;

            StopSkidding();

            D.GameLog("PlayerJumped , player: " + PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            ResetAllTrigger();

            TriggerRandomJumpAnim();

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID, false);
        }

        protected virtual void OnAirExit()
        {
            // Must run before m_IsJumping is cleared, while m_CurrentJumpAnimVariation still names
            // the variant that started.
            SetAnimationTrigger(GetTrigger_JumpEnd());

            m_IsJumping = false;

            StartSkidding();
        }

        #endregion
        
        private void Airbrake(bool addYForce)
        {
            // Requires both the air-brake permission and its cooldown. Example: velocity (6, -2,
            // 0) with a multiplier of 0.5 becomes (3, -1, 0); with addYForce, AirBreakAddForceY is
            // then added to y as an instant velocity change.
            if (m_CanBreakInAir &&
                Time.time - m_LastAirBrakeTimeStamp > FinalRules.Instance.AirBrakeCooldown)
            {
                m_LastAirBrakeTimeStamp = Time.time;
                // A successful brake zeroes the jump counter, so the bonus force from chained
                // jumps is lost.
                m_SequentialJumpsCounter = 0;

                m_Rigidbody.velocity *=
                    FinalRules.Instance.AirbreakVelocityMultiplier;

                if (addYForce)
                    m_Rigidbody.AddForce(
                        Vector3.up *
                        FinalRules.Instance.AirBreakAddForceY, ForceMode.VelocityChange);

                SetAnimationTrigger(GetTrigger_BrakeInAir());
            }
        }

        public void Jump()
        {
            if (CurrentState == EPlayerState.IDLE
                || CurrentState == EPlayerState.DEAD)
                return;

            // Pressing jump with no ground within reach turns into an air brake with an upward
            // push instead of a jump.
            m_InJumpZone = IsInsideJumpZone();

            if (!m_InJumpZone)
            {
                m_SequentialJumpsCounter = 0;
                Airbrake(true);
                return;
            }

            if (!b_JumpCooldownActive)
            {
                // The first jump of an airtime goes through OnAirEnter. Later jumps only restart
                // the start animation and add a ground-hit puff.
                if (!m_IsJumping)
                {
                    OnAirEnter();
                }
                else
                {
                    ResetAnimationTrigger(GetTrigger_JumpEnd());
                    TriggerRandomJumpAnim();
                    
                    if (FindBoost(BoostType.Chair_Chair_FinalGame))
                        AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID, false);
                    else
                    {
                        AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID, false);
                    }
                    
                    SpawnGroundHitParticles();
                }

                // Runs before the force is computed. If the brake fires, the counter has just been
                // reset, so this jump gets no bonus.
                Airbrake(true);
                
                
                // Example: a base force of 10, a counter of 2 and a multiplier of 0.5 give 10 + 2
                // × 0.5 = 11. While frozen with a modifier of 0.5, the result is 5.5.
                m_PhysicsController.JumpForce = (JumpForce +
                                                 m_SequentialJumpsCounter *
                                                 FinalRules.Instance.AirbreakVelocityMultiplier) * m_JumpForceModifier;

                m_SequentialJumpsCounter++;

                // The force is stored on the physics controller before the event is raised, so any
                // handler reading JumpForce sees the new value.
                KNEvents.Instance.Raise(new JumpEvents.CallJump
                {
                    m_PlayerID = PlayerID
                });

                ResetJumpCooldown();

                AudioHelper.PlayAudio(AudioList.Sounds.FINAL_JUMP);
            }
        }

        public void SetLastAirBreakTime()
        {
            // Starts the air-brake cooldown from now, which blocks Airbrake for AirBrakeCooldown
            // seconds.
            m_LastAirBrakeTimeStamp = Time.time;
        }

        private bool IsInsideJumpZone()
        {
            // Casts five rays down from 0.1 units above the player: one from the centre and one
            // from each corner of a square PlayerSizeHorizontal wide. Only the GameplayGround
            // layer counts, and triggers are ignored. Example: a size of 1 places the corners at
            // ±0.5 on x and z.
            var distanceToGround = FinalRules.Instance.CanJumpDistanceToGround;
            var offset = FinalRules.Instance.PlayerSizeHorizontal * 0.5f;
            var pos = cachedTransform.position;
            pos.y += 0.1f;

            Ray ray = new Ray(pos, -Vector3.up);

            Ray ray0 = new Ray(pos + new Vector3(-offset, 0, +offset), -Vector3.up);
            Ray ray1 = new Ray(pos + new Vector3(+offset, 0, +offset), -Vector3.up);
            Ray ray2 = new Ray(pos + new Vector3(-offset, 0, -offset), -Vector3.up);
            Ray ray3 = new Ray(pos + new Vector3(+offset, 0, -offset), -Vector3.up);

            var mask = LayerMask.GetMask("GameplayGround");
            RaycastHit hit;

            // The first ray that hits returns true; if none hit, the player is not in the jump
            // zone.
            if (Physics.Raycast(ray, out hit, distanceToGround, mask, QueryTriggerInteraction.Ignore)) return true;
            if (Physics.Raycast(ray0, out hit, distanceToGround, mask, QueryTriggerInteraction.Ignore)) return true;
            if (Physics.Raycast(ray1, out hit, distanceToGround, mask, QueryTriggerInteraction.Ignore)) return true;
            if (Physics.Raycast(ray2, out hit, distanceToGround, mask, QueryTriggerInteraction.Ignore)) return true;
            if (Physics.Raycast(ray3, out hit, distanceToGround, mask, QueryTriggerInteraction.Ignore))
                return true;

            return false;
        }

        public override void ChangeState(Enum newState)
        {
            base.ChangeState(newState);
        }

        private void ResetJumpCooldown()
        {
            // Clears both the flag and the timer, so Update stops counting.
            b_JumpCooldownActive = false;

            m_JumpCooldownTimer = 0f;
        }

        protected virtual void OnDeadEnter(FSMState fromState)
        {
            D.GameLog("OnDeadEnter - fromState: " + (fromState != null ? fromState.name : "NONE") + ", player: " +
                      PlayerData.PlayerName + ", id: " + PlayerID, gameObject);

            IsAlive = false;
            // Re-arms the one-shot sound that OnDeadUpdate plays.
            m_HasHitGroundAfterDeath = false;

            // Goes through the NumberOfLives setter, which also checks that the avatar widget
            // exists.
            NumberOfLives--;

            ResetAllTrigger();

            // Animations
            SetAnimationTrigger(GetTrigger_FallIdle());
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BREAKINGHEART);

            KNEvents.Instance.Raise(new FinalPlayerDied {guid = Guid});
            KNEvents.Instance.Raise(new BaseModularCameraController.UntrackObjectEvent {obj = gameObject});

            m_PlayerMovementController.SetActive(false);

            // After the round has ended, the client UI is left as it is. Otherwise a player with
            // lives left sees DEAD and one with none sees EMPTY. Example: 2 lives becomes 1,
            // giving DEAD and the delayed puff; 1 becomes 0, giving EMPTY and the avatar stays
            // visible.
            if (!b_RoundEnded)
                ClientState.UIState = NumberOfLives > 0 ? UIClientStates.DEAD : UIClientStates.EMPTY;

            ArrowIndicator.gameObject.SetActive(false);

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_FALLELIMINATION, AvatarInfo.AvatarID, false);
            
            if (NumberOfLives > 0)
            {
                // Any earlier hide still pending is stopped, so only one delayed hide exists per
                // death.
                if (m_HidePlayerInPuffCR != null)
                {
                    StopCoroutine(m_HidePlayerInPuffCR);
                }
            
                m_HidePlayerInPuffCR = HidePlayerInPuff();
                StartCoroutine(m_HidePlayerInPuffCR);
            }
        }

        private IEnumerator HidePlayerInPuff()
        {
            // After 1.5 s, a white puff plays half a unit above the player and every avatar
            // renderer is hidden. OnDeadExit turns the renderers back on.
            yield return new WaitForSeconds(1.5f);
            
            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF, cachedTransform.position + Vector3.up * 0.5f, Vector3.up, 2f, false, null);
            AvatarView.EnableAllRenderers(false);
        }

        private void OnDeadUpdate()
        {
            // Plays the bottom-hit sound on the first DEAD update; this flag prevents repeats
            // without checking actual ground contact.
            if (!m_HasHitGroundAfterDeath)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_HIT_BOTTOM);
                m_HasHitGroundAfterDeath = true;
            }
        }

        private void OnDeadExit(FSMState to)
        {
            // Dynamite boosts are stripped when the player leaves death, and the avatar is made
            // visible again even if the puff already hid it.
            RemoveBoostsOfType(BoostType.Chu_Dynamite_FinalGame);

            if (m_HidePlayerInPuffCR != null)
            {
                StopCoroutine(m_HidePlayerInPuffCR);
            }
            
            AvatarView.EnableAllRenderers(true);
        }
        
        public override void Reset()
        {
            base.Reset();

            // Runs after the base reset. Round, stun, freeze, jump and brake state are cleared,
            // control inversion and acceleration return to their captured defaults, and current
            // boosts are reapplied before the state change.
            b_RoundEnded = false;
            gameObject.layer = LayerMask.NameToLayer("GamePlayer");

            StopStunned();
            UnfreezePlayer();
            ResetJumpCooldown();

            m_InJumpZone = IsInsideJumpZone();
            m_CanBreakInAir = false;
            m_LastAirBrakeTimeStamp = 0f;
            m_SequentialJumpsCounter = 0;
            m_InfluencedByHotSauce = false;

            m_PlayerMovementController.InvertControls = m_InitialInvertState;
            
            m_PlayerMovementController.Acceleration = m_DefaultAcceleration;

            // Boosts are reapplied after the defaults are restored, so their effects are layered
            // on clean values.
            ApplyCurrentBoosts(false);

            // Idle is entered last, so OnIdleEnter works on fully reset state.
            ChangeState(EPlayerState.IDLE);
        }

        public void KillPlayer()
        {
            // Entering DEAD runs OnDeadEnter, which spends a life and triggers the death UI and
            // effects.
            ChangeState(EPlayerState.DEAD);
        }
        
        private void CheckAgainstDeathRadius()
        {
            if (CurrentState != EPlayerState.DEAD && CurrentState != EPlayerState.WAITING_FOR_DEATH_SEQUENCE)
            {
                Vector3 pos = cachedTransform.position;
                // Height is dropped so only horizontal distance from the origin counts. Example:
                // position (3, 1, 4) gives 5; with a DeathRadius of 4.5 the player dies. Falling
                // below PlayerDiesBelowHeight kills the player too.
                pos.y = 0f;

                if (pos.magnitude > FinalRules.Instance.DeathRadius ||
                    cachedTransform.position.y < Final.PlayerDiesBelowHeight)
                {
                    KillPlayer();
                }
            }
        }
        
        private void OnCollisionEnter(Collision colInfo)
        {
            // A hit on another player, found through any parent, takes precedence. Ground contact
            // is only handled for colliders tagged Ground.
            FinalPlayer player = colInfo.collider.gameObject.GetComponentInParent<FinalPlayer>();
            if (player != null)
            {
                OnCollisionWithOtherPlayerEnter(player);
            }
            else if (colInfo.collider.CompareTag("Ground"))
            {
                OnJustTouchedGround(colInfo);
            }
        }

        private void OnCollisionStay(Collision colInfo)
        {
            if (colInfo.collider.CompareTag("Ground"))
            {
                // Standing is refreshed on each physics step of ground contact and cleared on
                // exit.
                m_IsStandingOnGround = true;

                OnStayingOnGround(colInfo);
            }
        }

        private void OnCollisionExit(Collision colInfo)
        {
            if (colInfo.collider.CompareTag("Ground"))
            {
                m_IsStandingOnGround = false;

                // Casts a 0.7-radius sphere 3.5 units down on GameplayGround. Leaving ground with
                // no such ground beneath, for example falling off the edge, skips OnLeavingGround
                // and so never starts the airborne phase.
                if (Physics.SphereCast(transform.position + Vector3.up * 0.1f, 0.7f, Vector3.down, out var rayHit, 3.5f,
                    LayerMask.GetMask("GameplayGround")))
                {
                    OnLeavingGround(colInfo);
                }
            }
        }

        protected virtual void OnCollisionWithOtherPlayerEnter(FinalPlayer otherPlayer)
        {
            SetAnimationTrigger(GetTrigger_BumpedInto());

            // A frozen or stunned player is pushed straight away from the bumper horizontally,
            // with no sound, particles or hurt voice. ApplyHit still requires FREE_MOVING and
            // vulnerability.
            if (IsIncapacitated)
            {
                Vector3 forceDir = cachedTransform.position - otherPlayer.cachedTransform.position;
                forceDir.y = 0f;
                forceDir.Normalize();
                
                ApplyHit(forceDir * FinalRules.Instance.AdditionalStunnedFrozenBumpForce, cachedTransform.position, AudioList.Sounds.NONE, ParticleList.ParticleSystems.NONE, false);
            }

            // Subscribers are notified after this player's own reaction, on every bump.
            m_OnCollisionWithOtherPlayer?.Invoke(otherPlayer);
        }
        

        private void OnTriggerEnter(Collider collider)
        {
            // Entering the no-airbrake zone disables braking; OnTriggerExit re-enables it.
            if (collider == ((FinalGameState) Final.GameState).NoAirbreakZone)
                m_CanBreakInAir = false;

            OnTriggerEntered(collider);
        }

        /// <summary>
        /// Subclass hook called for every trigger entered, including the no-airbrake zone.
        /// </summary>
        protected virtual void OnTriggerEntered(Collider collider)
        {
        }

        private void OnTriggerExit(Collider collider)
        {
            if (collider == ((FinalGameState) Final.GameState).NoAirbreakZone)
                m_CanBreakInAir = true;
        }

        protected virtual List<GameObject> GetPlayerObjects()
        {
            // The list includes this object and inactive children.
            return GetComponentsInChildren<Transform>(true).Select(x => x.gameObject).ToList();
        }

        public virtual void ApplyHit(Vector3 impulse, Vector3 contactPoint, AudioList.Sounds customHitSound =
            AudioList.Sounds.GEN_HIT, ParticleList.ParticleSystems customParticles =
            ParticleList.ParticleSystems.NONE, bool playHurtSound = true)
        {
            // Hits outside FREE_MOVING, or while invulnerable, are dropped before any force, sound
            // or timestamp update.
            if (CurrentState != EPlayerState.FREE_MOVING)
            {
                return;
            }
            
            if (IsInvulnerable)
            {
                return;
            }

            m_LastHitTime = Time.time;

            // The impulse is applied at the contact point, so it can also add spin where rotation
            // is not frozen.
            cachedRigidbody.AddForceAtPosition(impulse, contactPoint, ForceMode.Impulse);


            // NONE suppresses the hit sound or particles individually; playHurtSound controls the
            // avatar voice separately.
            if (customHitSound != AudioList.Sounds.NONE)
                AudioHelper.PlayAudio(customHitSound);

            if (customParticles != ParticleList.ParticleSystems.NONE)
                ParticleHelper.PlayParticleSystem(customParticles, contactPoint, Vector3.up);

            if (playHurtSound)
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, PlayerData.AvatarId);
        }

        public void ApplyHit(Vector3 impulse, AudioList.Sounds customHitSound = AudioList.Sounds.GEN_HIT,
            ParticleList.ParticleSystems customParticles = ParticleList.ParticleSystems.NONE,
            bool playHurtSound = true)
        {
            // Convenience overload that applies the impulse at the player's own position.
            ApplyHit(impulse, transform.position, customHitSound, customParticles, playHurtSound);
        }

        protected override void UpdateAimingArrow()
        {
            // Converts the input direction to a yaw with a 90° offset. Example: input (0, 1) gives
            // 90 + 90 = 180, so the yaw is -180°; input (1, 0) gives a yaw of -90°. The input
            // magnitude sets the arrow's force.
            float angle = Mathf.Atan2(m_PlayerMovementController.LastInputDirection.y,
                            m_PlayerMovementController.LastInputDirection.x) *
                        Mathf.Rad2Deg + 90;

            ArrowIndicator.SetManualRotationAndForce(Quaternion.Euler(0, -angle, 0),
                m_PlayerMovementController.LastInputDirection.magnitude);
        }

        public void FreezePlayer()
        {
            // Each call restarts the deadline from now, so a refreeze extends the freeze instead
            // of adding to it.
            m_FreezeTime = Time.time + FinalRules.Instance.FrozenDuration;

            if (m_FrozenVisuals == null && m_FrozenPrefab != null)
            {
                // Frozen visuals are created only when none exist and a prefab is assigned; they
                // are attached to this avatar.
                m_FrozenVisuals = Instantiate(m_FrozenPrefab);
                m_FrozenVisuals.GetComponent<AvatarItemAttacher>().AttachedToAvatar(gameObject);
            }

            m_IsFrozen = true;

            // Horizontal velocity is scaled, and any upward vertical speed is clamped to zero.
            // Example: (4, 3, -2) with a multiplier of 0.5 becomes (2, 0, -1).
            Vector3 velocity = new Vector3(cachedRigidbody.velocity.x * FinalRules.Instance.FrozenVeloctityMultiplier,
                Mathf.Clamp(cachedRigidbody.velocity.y, float.MinValue, 0.0f),
                cachedRigidbody.velocity.z * FinalRules.Instance.FrozenVeloctityMultiplier);
            cachedRigidbody.velocity = velocity;
            // Speed and friction are scaled from the Awake defaults, not the current values, so
            // repeated freezes do not compound.
            m_PlayerMovementController.SpeedCoefficient = m_DefaultSpeedCoefficient *
                                                          FinalRules.Instance.FrozenSpeedMultiplier;
            m_PlayerMovementController.Friction = m_DefaultFriction * FinalRules.Instance.FrozenFrictionMultiplier;
            m_JumpForceModifier = FinalRules.Instance.FrozenJumpForceMultiplier;

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_FREEZERAY);
        }

        private void UnfreezePlayer()
        {
            // Also called from Reset and on leaving FREE_MOVING when the player is not frozen; it
            // then simply restores defaults.
            m_PlayerMovementController.SpeedCoefficient = m_DefaultSpeedCoefficient;
            m_PlayerMovementController.Friction = m_DefaultFriction;
            m_JumpForceModifier = 1.0f;

            if (m_FrozenVisuals != null)
            {
                Destroy(m_FrozenVisuals);
            }

            // The crack sound only plays for a real freeze ending while free moving.
            if (CurrentState == EPlayerState.FREE_MOVING && m_IsFrozen)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_ICE_CRACK);
            }

            m_IsFrozen = false;
        }

        public void AttachAuctionPaddles()
        {
            if (m_Paddle == null)
            {
                m_Paddle = Instantiate(m_PaddlePrefab, gameObject.transform);
            }

            // Recolours the paddle with the avatar colour and re-attaches it on every call, then
            // plays a small puff at its position.
            m_Paddle.GetComponent<AuctionPaddleColor>().ChangeMaterialColor(PlayerData.AvatarColor);

            AvatarItemAttacher attacher = m_Paddle.GetComponent<AvatarItemAttacher>();

            if (attacher != null)
            {
                AttachItem(attacher);
            }

            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF_SMALL,
                m_Paddle.transform.position, Vector3.up);
        }

        public void DetachAuctionPaddles()
        {
            if (m_Paddle != null)
            {
                // Detaches the paddle from the avatar but keeps the instance for later reuse.
                AvatarItemAttacher attacher = m_Paddle.GetComponent<AvatarItemAttacher>();

                if (attacher != null)
                {
                    DetachItem(attacher);
                }
            }
        }

        public void HideAuctionPaddle()
        {
            if (m_Paddle != null)
            {
                // Only deactivates the paddle; the instance is kept.
                m_Paddle.SetActive(false);
            }
        }

        private void OnPlayerPlaceBid(BidMessageEvent e)
        {
            // Every player receives every bid event, so each one keeps only its own by comparing
            // Guid.
            if (e.PlayerGuid != Guid) return;

            // The bid is copied into the client state before the scene event and the state change,
            // so both see the updated values.
            ClientState.SelectedStand = e.Message.SelectedStand;
            ClientState.Bid = e.Message.BidValue;
            ClientState.UIState = FinalUIClientStates.BID_ITEM;
            KNEvents.Instance.Raise(new Final_PlayerPlaceBidEvent(gameObject, PlayerID, e.Message.BidValue,
                e.Message.SelectedStand));
            ChangeState(EPlayerState.AUCTION_BID);
        }

        private void OnAuctionBidEnter(FSMState fromState)
        {
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXCITED, AvatarInfo.AvatarID, false);
            // Plays an excited voice and the bid animation on entering the bid state.
            SetAnimationTrigger("Bid");
        }

        private void OnAuctionWinEnter(FSMState fromState)
        {
            // The win and lose states only switch the client UI.
            ClientState.UIState = FinalUIClientStates.WIN;
        }

        private void OnAuctionLoseEnter(FSMState fromState)
        {
            ClientState.UIState = FinalUIClientStates.LOSE;
        }

        public void Catapult(Transform target, float delay = 2f)
        {
            // Starts DelayedCatapult toward the target with an offset half a unit down, using this
            // player's explosion effect and time.
            StartCoroutine(DelayedCatapult(target, Vector3.up * -0.5f + Vector3.forward * 0f, m_ExplosionEffect,
                m_ExplosionTime, delay));
        }

        public void CelebrateInfinitely()
        {
            // Loops until Unity stops the coroutine, for example when the object is disabled or
            // destroyed.
            StartCoroutine(MakeWinSounds());
        }

        public void ListenToCollision(Action<FinalPlayer> onCollisionWithOtherPlayer)
        {
            // Removing before adding keeps the same delegate from being registered twice.
            m_OnCollisionWithOtherPlayer -= onCollisionWithOtherPlayer;
            m_OnCollisionWithOtherPlayer += onCollisionWithOtherPlayer;
        }

        public void StopListeningToCollision(Action<FinalPlayer> onCollisionWithOtherPlayer)
        {
            m_OnCollisionWithOtherPlayer -= onCollisionWithOtherPlayer;
        }

        private IEnumerator MakeWinSounds()
        {
            while (true)
            {
                // A fresh random delay between the min and max rules is drawn before each
                // celebration sound.
                yield return new WaitForSeconds(UnityEngine.Random.Range(FinalRules.Instance.WinSoundMinRandomDelay,
                    FinalRules.Instance.WinSoundMaxRandomDelay));
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_ENDGAMECELEBRATION, AvatarInfo.AvatarID, false);
            }
        }

        private void TriggerRandomJumpAnim()
        {
            // Chooses a new jump variant each time; see GetTrigger_JumpStart.
            SetAnimationTrigger(GetTrigger_JumpStart());
        }

        #region Animations

        protected virtual string GetTrigger_Idle()
        {
            return "Idle";
        }

        protected virtual string GetTrigger_WalkSkidding()
        {
            return "Walk Skidding";
        }

        protected virtual string GetTrigger_Win()
        {
            return "Win";
        }

        protected virtual string GetTrigger_Celebrate()
        {
            return "Dance";
        }
        
        protected virtual string GetTrigger_Tumble()
        {
            return "Tumble";
        } 

        protected virtual string GetTrigger_FallIdle()
        {
            return "Fall idle";
        }

        protected virtual string GetTrigger_BrakeInAir()
        {
            return "Brake In Air";
        }

        protected virtual string GetTrigger_BumpedInto()
        {
            return "Bumped into";
        }

        protected virtual string GetTrigger_JumpStart()
        {
            // The integer Range excludes its upper bound, so index is 0, 1 or 2. Example: index 1
            // stores "Jump B" and returns "Jump B START"; the later END trigger is then "Jump B
            // END".
            int index = UnityEngine.Random.Range(0, 3);
            m_CurrentJumpAnimVariation = "Jump";
            switch (index)
            {
                case 0:
                    m_CurrentJumpAnimVariation = "Jump";
                    break;
                case 1:
                    m_CurrentJumpAnimVariation = "Jump B";
                    break;
                case 2:
                    m_CurrentJumpAnimVariation = "Jump C";
                    break;
                default:
                    m_CurrentJumpAnimVariation = "Jump";
                    break;
            }

            return m_CurrentJumpAnimVariation + " START";
        }

        protected virtual string GetTrigger_JumpEnd()
        {
            // Relies on GetTrigger_JumpStart having run first. Before any jump, the stored variant
            // is empty and this returns " END".
            return m_CurrentJumpAnimVariation + " END";
        }
        
        public virtual void ResetAllTrigger()
        {
            // Clears the jump variant triggers and every trigger returned by the getters above, so
            // a new animation starts from a clean set.
            ResetAnimationTrigger("Jump B START");
            ResetAnimationTrigger("Jump B END");

            ResetAnimationTrigger("Jump C START");
            ResetAnimationTrigger("Jump C END");

            ResetAnimationTrigger("Jump D START");
            ResetAnimationTrigger("Jump D END");

            ResetAnimationTrigger("Jump E START");
            ResetAnimationTrigger("Jump E END");

            ResetAnimationTrigger(GetTrigger_Idle());
            ResetAnimationTrigger(GetTrigger_WalkSkidding());
            ResetAnimationTrigger(GetTrigger_Win());
            ResetAnimationTrigger(GetTrigger_Tumble());
            ResetAnimationTrigger(GetTrigger_FallIdle());
            ResetAnimationTrigger(GetTrigger_BrakeInAir());
            ResetAnimationTrigger(GetTrigger_BumpedInto());
            ResetAnimationTrigger(GetTrigger_Celebrate());
        }

        #endregion

        /// <summary>
        /// Inspector context-menu action that removes one life through the NumberOfLives setter.
        /// </summary>
        [ContextMenu("RemoveHeart")]
        public void RemoveHeart()
        {
            NumberOfLives--;
        }
    }
}
