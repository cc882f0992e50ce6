/*
 * Runs one skydiver on the server as a state machine. Awake registers the states, Reset puts the
 * player back on the cliff in WALKING, and FixedUpdate moves it by hand each physics step, in the
 * movement frame's local space, branching on the current state. Phone input arrives through
 * SetVisualRotationFromGyro and the chute button calls, which only store the input or switch
 * state, so all movement happens in the physics step. Collisions push players apart, knock them
 * into a tumble against level items and hand a sticky bomb across. The chute opening, a death and
 * a landing are raised as events, and the queue flag and landing slot are written from outside and
 * read here.
 */
using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Chu
{
    /// <summary>
    /// Server-side skydiver. It rides in the movement frame (its position is local to the frame),
    /// steers there as the phone tilts, and pulls its chute by holding the button for the pull
    /// duration. A pulled chute slows it: it drifts up out of the frame, where the player manager
    /// queues it until the frame is on the ground, then floats down to the landing slot it was given
    /// (DesiredPos) and lands safely. Whoever is still falling without a chute when the frame
    /// reaches the ground, or was blown up by a sticky bomb, crashes into the ground. The player
    /// moves itself, kinematically, each physics step.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class ChuPlayer : ServerPlayer, IChuSceneContextInjector
    {
        #region Events
        /// <summary>
        /// Raised only from OpenChute, when a held pull has lasted the full pull duration.
        /// </summary>
        public class PlayerPulledChute : KNBaseEvent
        {
            public string playerGUID;
        }

        /// <summary>
        /// Raised from Kill; both of its callers check IsAlive first and Kill clears it, so one
        /// death is reported once.
        /// </summary>
        public class PlayerDied : KNBaseEvent
        {
            public string playerGUID;
        }

        /// <summary>
        /// Raised from Land on every landing; safe is true only when the chute was open and the
        /// player was still alive.
        /// </summary>
        public class PlayerLanded : KNBaseEvent
        {
            public bool safe;
            public ChuPlayer player;
        }

        /// <summary>
        /// Raised by AttachStickyBomb on every attach; it carries no data, not even which player
        /// took the bomb.
        /// </summary>
        public class PickedUpBomb : KNBaseEvent
        {
        }
        #endregion

        #region Types
        /// <summary>
        /// The numbering starts at 3, so code that stores these as integers sees 3 for WALKING up
        /// to 10 for LANDED.
        /// </summary>
        public enum EPlayerState
        {
            WALKING = 3,
            START_JUMP,
            FREE_MOVING,
            PULLING_CHUTE,
            PULLED_CHUTE,
            TUMBLING,
            DEAD,
            LANDED
        }
        #endregion

        #region Editor Interface
        /// <summary>
        /// How high the jump off the cliff goes, above the place the player starts its fall.
        /// </summary>
        [SerializeField, Header("Jump")]
        private float m_StartJumpHeight = 1.5f;

        /// <summary>
        /// Clip names handed to the game state's landing reaction; only the first landing that
        /// finds m_FoxPlayedReaction unset chooses which one plays.
        /// </summary>
        [SerializeField, Header("Fox reactions")]
        private string m_SafeLandingFoxClip = "LandingSafe";
        [SerializeField]
        private string m_CrashLandingFoxClip = "LandingCrash";
        #endregion

        #region Private Variables
        /// <summary>
        /// Null until SetMovementFrameTransform; while it is null FixedUpdate does nothing and
        /// Reset leaves the position alone.
        /// </summary>
        private Transform m_MovementFrame;
        /// <summary>
        /// Set in Reset; the jump arc uses its Y as the base height it rises from and returns to.
        /// </summary>
        private Vector2 m_StartPosition;
        /// <summary>
        /// Frame-local velocity in units per second, integrated by hand in FixedUpdate because the
        /// rigidbody is kept kinematic.
        /// </summary>
        private Vector2 m_Velocity;
        /// <summary>
        /// Latest tilt, limited to length 1; it is stored in every state, but tumbling ignores it.
        /// </summary>
        private Vector2 m_Input;
        /// <summary>
        /// Seconds the button must be held: set to the default in OnPlayerInitialized, then chosen
        /// by the quick-chute boost in ApplyCurrentBoosts.
        /// </summary>
        private float m_ChutePullDuration;
        /// <summary>
        /// Seconds held so far; zeroed on every entry to PULLING_CHUTE, so letting go and pressing
        /// again starts the count over.
        /// </summary>
        private float m_PullTime;
        /// <summary>
        /// Drawn at random on entering TUMBLING and counted down in FixedUpdate.
        /// </summary>
        private float m_TumbleTimeLeft;
        /// <summary>
        /// True once the chute has opened; Land reads it to decide a safe landing, and only Reset
        /// clears it.
        /// </summary>
        private bool m_PulledChute;
        private bool m_IsQueued;
        /// <summary>
        /// NaN means no slot: the slide to the slot is skipped and the landing log leaves it out.
        /// </summary>
        private float m_DesiredPos = float.NaN;
        /// <summary>
        /// The bomb this player carries, or null; a player takes a bomb only while it has none (see
        /// CanHoldBomb).
        /// </summary>
        private ChuStickyBomb m_StickyBomb;
        private GameObject m_Parachute;
        /// <summary>
        /// Explosion, smoke and crack objects that belong to this player; Reset destroys them all.
        /// </summary>
        private List<GameObject> m_AttachedEffects = new List<GameObject>();
        #endregion

        #region Properties
        public ChuServerSceneContext ChuSceneContext { get; set; }

        /// <summary>
        /// Works because CreateSyncState returns a ChuClientState; the cast depends on that.
        /// </summary>
        public ChuClientState ClientState
        {
            get { return (ChuClientState)BaseClientState; }
        }

        public bool PulledChute
        {
            get { return m_PulledChute; }
        }

        /// <summary>
        /// The landing slot's X in the frame; NaN while the player has none.
        /// </summary>
        public float DesiredPos
        {
            get { return m_DesiredPos; }
            set { m_DesiredPos = value; }
        }

        /// <summary>
        /// Set while the player manager holds the player off screen, waiting for its release.
        /// </summary>
        public bool IsQueued
        {
            get { return m_IsQueued; }
            set { m_IsQueued = value; }
        }

        public bool CanHoldBomb
        {
            get
            {
                // A bomb can go only to a live, unqueued player without one that is still falling
                // freely, pulling or tumbling; walking, jumping, chute-borne, dead and landed
                // players cannot take it.
                return IsAlive && !m_IsQueued && m_StickyBomb == null
                    && (CurrentState == EPlayerState.FREE_MOVING || CurrentState == EPlayerState.PULLING_CHUTE || CurrentState == EPlayerState.TUMBLING);
            }
        }

        private float XBound
        {
            // Half the width the player may use in the frame: the wide bound once PlayerCount
            // reaches MinPlayersForWideLevel. It is read on every use, so it follows the current
            // player count.
            get { return SceneContext.PlayerManager.PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel ? ChuRules.Instance.PlayerLocalXBoundWide : ChuRules.Instance.PlayerLocalXBound; }
        }

        private float YBound
        {
            // Chosen the same way as XBound; it also sets the start height (half of it) and the
            // off-screen thresholds that queue a player.
            get { return SceneContext.PlayerManager.PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel ? ChuRules.Instance.PlayerLocalYBoundWide : ChuRules.Instance.PlayerLocalYBound; }
        }

        private ChuPlayerManager ChuPlayerManager
        {
            // The Chu player manager that holds the pulled and dead queues this player adds itself
            // to.
            get { return ChuSceneContext.SpecificPlayerManager; }
        }
        #endregion

        #region Unity Native Functions
        protected override void Awake()
        {
            base.Awake();
            this.Inject(cachedGameObject);

            // The fall is the player's own motion, not the engine's gravity.
            cachedRigidbody.useGravity = false;

            // Each state gets an enter handler, PULLING_CHUTE also an exit handler, and LANDED
            // none; the motion of every state is in FixedUpdate, which branches on CurrentState.
            CreateState(EPlayerState.WALKING, null, OnWalkingEnter, null);
            CreateState(EPlayerState.START_JUMP, null, OnStartJumpEnter, null);
            CreateState(EPlayerState.FREE_MOVING, null, OnFreeMovingEnter, null);
            CreateState(EPlayerState.PULLING_CHUTE, null, OnPullingChuteEnter, OnPullingChuteExit);
            CreateState(EPlayerState.PULLED_CHUTE, null, OnPulledChuteEnter, null);
            CreateState(EPlayerState.TUMBLING, null, OnTumblingEnter, null);
            CreateState(EPlayerState.DEAD, null, OnDeadEnter, null);
            CreateState(EPlayerState.LANDED, null, null, null);
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // A queued player is held by the player manager and must neither move nor queue itself
            // again; without a frame there is no local space to move in.
            if (m_IsQueued || m_MovementFrame == null)
            {
                return;
            }

            float deltaTime = Time.fixedDeltaTime;
            // Read once, so every branch of this step agrees on whether the frame has landed.
            bool frameOnGround = ChuSceneContext.PlayerMovementFrame.HasReachedGround;
            Vector3 position = cachedTransform.localPosition;

            if (CurrentState == EPlayerState.START_JUMP)
            {
                // An arc off the cliff into the fall.
                float progress = Mathf.Clamp01(CurrentStateTime / ChuRules.Instance.PlayerStartJumpDuration);
                // The sine of 0 to π rises and falls back: at progress 0.5 the player is
                // m_StartJumpHeight (1.5 by default) above the start, and at 1 it is back at the
                // start height. Only Y changes.
                position.y = m_StartPosition.y + Mathf.Sin(progress * Mathf.PI) * m_StartJumpHeight;
                cachedTransform.localPosition = position;
                if (progress >= 1f)
                {
                    // The fall begins the step the arc ends, from the start height, with the
                    // velocity left by Reset (zero).
                    ChangeState(EPlayerState.FREE_MOVING);
                }
                // Returning here skips velocity integration, so the arc is the only motion during
                // the jump.
                return;
            }

            if (CurrentState == EPlayerState.FREE_MOVING || CurrentState == EPlayerState.PULLING_CHUTE || CurrentState == EPlayerState.TUMBLING)
            {
                if (CurrentState == EPlayerState.PULLING_CHUTE)
                {
                    // With a pull duration of 1 s and a 0.02 s step, the chute opens on about the
                    // 50th step the button stays down.
                    m_PullTime += deltaTime;
                    if (m_PullTime >= m_ChutePullDuration)
                    {
                        OpenChute();
                        // Returning skips this step's motion; from the next step the PULLED_CHUTE
                        // branch moves the player.
                        return;
                    }
                }
                else if (CurrentState == EPlayerState.TUMBLING)
                {
                    // A tumble ends only by time; the player then gets control back in
                    // FREE_MOVING.
                    m_TumbleTimeLeft -= deltaTime;
                    if (m_TumbleTimeLeft <= 0f)
                    {
                        ChangeState(EPlayerState.FREE_MOVING);
                    }
                }

                if (frameOnGround)
                {
                    // The frame has stopped at the ground: nothing holds the player up any more.
                    m_Velocity.y -= ChuRules.Instance.DeadDownwardsAcceleration * deltaTime;
                }
                else
                {
                    // A tumbling player gets no steering but keeps drifting and slowing down.
                    Vector2 input = CurrentState == EPlayerState.TUMBLING ? Vector2.zero : m_Input;
                    m_Velocity += input * ChuRules.Instance.PlayerAcceleration * deltaTime;
                    // Friction removes a share of the velocity each step: with friction 2 and a
                    // 0.02 s step, 4% goes, so under steady input the speed settles where
                    // acceleration times input equals friction times velocity.
                    m_Velocity -= m_Velocity * ChuRules.Instance.PlayerFriction * deltaTime;
                    if (CurrentState == EPlayerState.PULLING_CHUTE)
                    {
                        // While the button is held, the player also climbs in the frame on top of
                        // the steering.
                        m_Velocity.y += ChuRules.Instance.PullingChuteUpwardsAcceleration * deltaTime;
                    }
                }
            }
            else if (CurrentState == EPlayerState.PULLED_CHUTE)
            {
                if (frameOnGround)
                {
                    // Down under the chute, sliding over to the landing slot.
                    m_Velocity.y -= ChuRules.Instance.PulledChuteDownwardsAcceleration * deltaTime;
                    // Sideways velocity is dropped; the slide to the slot moves the position
                    // directly, at most PushToCenterOnLandingForce units per second, and
                    // MoveTowards stops exactly on the slot without overshooting.
                    m_Velocity.x = 0f;
                    if (!float.IsNaN(m_DesiredPos))
                    {
                        position.x = Mathf.MoveTowards(position.x, m_DesiredPos, ChuRules.Instance.PushToCenterOnLandingForce * deltaTime);
                    }
                }
                else
                {
                    // The chute holds the player back while the frame keeps falling: it drifts up
                    // and out of the frame.
                    m_Velocity.x += m_Input.x * ChuRules.Instance.PlayerAcceleration * deltaTime;
                    // Only X is damped; Y keeps building, so the climb speeds up until the player
                    // passes the top threshold.
                    m_Velocity.x -= m_Velocity.x * ChuRules.Instance.PlayerFriction * deltaTime;
                    m_Velocity.y += ChuRules.Instance.PulledChuteUpwardsAcceleration * deltaTime;
                }
            }
            else if (CurrentState == EPlayerState.DEAD)
            {
                // A dead player falls at the dead acceleration whether or not the frame has
                // landed, and loses its sideways speed.
                m_Velocity.x -= m_Velocity.x * ChuRules.Instance.PlayerFriction * deltaTime;
                m_Velocity.y -= ChuRules.Instance.DeadDownwardsAcceleration * deltaTime;
            }
            else
            {
                // WALKING and LANDED get no motion here (START_JUMP has already returned); the
                // player stays where it was put.
                return;
            }

            // A plain Euler step in frame-local space; the result is clamped below before it is
            // written back.
            position.x += m_Velocity.x * deltaTime;
            position.y += m_Velocity.y * deltaTime;

            // The walls hold only before the frame lands and only for falling states, so a
            // chute-borne player can leave through the top and a dead one through the bottom,
            // which is how they reach the queues below.
            if (!frameOnGround && (CurrentState == EPlayerState.FREE_MOVING || CurrentState == EPlayerState.PULLING_CHUTE || CurrentState == EPlayerState.TUMBLING))
            {
                // The frame's walls keep a falling player on screen.
                position.x = Mathf.Clamp(position.x, -XBound, XBound);
                position.y = Mathf.Clamp(position.y, -YBound, YBound);
                // Zeroing the speed at a wall stops it building up against the wall, so tilting
                // the other way moves the player off at once.
                if (Mathf.Abs(position.x) >= XBound)
                {
                    m_Velocity.x = 0f;
                }
                if (Mathf.Abs(position.y) >= YBound)
                {
                    m_Velocity.y = 0f;
                }
            }
            cachedTransform.localPosition = position;

            // Once the frame is down, every moving player lands when its world Y reaches the
            // ground height; a dead player lands too, as a crash. Land sets LANDED, which stops
            // the motion above.
            if (frameOnGround)
            {
                if (cachedTransform.position.y <= ChuRules.Instance.PlayerYPositionOnGround)
                {
                    Land();
                }
            }
            else if (CurrentState == EPlayerState.PULLED_CHUTE && position.y > YBound + ChuRules.Instance.PlayerAdditionalOffscreenTopBound)
            {
                // With YBound 4 and a margin of 1, a player under the chute is handed to the queue
                // once its local Y passes 5; after that IsQueued stops this method.
                ChuPlayerManager.AddToPulledQueue(this);
            }
            else if (CurrentState == EPlayerState.DEAD && position.y < -YBound - ChuRules.Instance.PlayerAdditionalOffscreenTopBound)
            {
                // The same margin is used below the bottom edge: with YBound 4 and a margin of 1,
                // a dead player is queued once it falls past -5.
                ChuPlayerManager.AddToDeadQueue(this);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Only a live, unqueued player that is falling freely or pulling reacts; for tumbling,
            // chute-borne and other states the contact changes nothing here.
            if (!IsAlive || m_IsQueued || (CurrentState != EPlayerState.FREE_MOVING && CurrentState != EPlayerState.PULLING_CHUTE))
            {
                return;
            }

            ChuPlayer other = collision.gameObject.GetComponent<ChuPlayer>();
            if (other == null)
            {
                // The level's items (they drift past on their layout) knock the player into a
                // tumble; the frame's walls do not.
                if (CurrentState == EPlayerState.FREE_MOVING && collision.gameObject.GetComponentInParent<TranslateOnAxis>() != null)
                {
                    ChangeState(EPlayerState.TUMBLING);
                }
                return;
            }

            // Points from the other player to this one, so adding it pushes this player away.
            Vector2 away = cachedTransform.localPosition - other.cachedTransform.localPosition;
            // Contacts below the threshold do nothing. Each of the two players runs this method
            // for the same contact and sees the same relative speed, so each applies its own push
            // when both are in a reacting state.
            if ((m_Velocity - other.m_Velocity).magnitude < ChuRules.Instance.PlayerMinimumCollisionVelocityThreshold)
            {
                return;
            }

            // The faster one ran into the other: the runner gets the initiator's push, the other
            // the victim's.
            bool initiator = m_Velocity.sqrMagnitude >= other.m_Velocity.sqrMagnitude;
            // The push is an instant change of velocity, not scaled by the step; if the two
            // positions coincide, the normalized vector is zero and no push is given.
            m_Velocity += away.normalized * (initiator ? ChuRules.Instance.PlayerAdditionalImpactForceInitiator : ChuRules.Instance.PlayerAdditionalImpactForceVictim);
            AudioHelper.PlayAudio(AudioList.Sounds.CHU_PLAYER_BUMP);
            // Only the initiator raises the shake, so a bump shakes the camera once unless the
            // speeds tie.
            if (initiator)
            {
                KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
                {
                    duration = ChuRules.Instance.ShakePlayerCollisionDuration,
                    intensity = ChuRules.Instance.ShakePlayerCollisionIntensity
                });
            }

            // A bomb goes over to the player it bumps into.
            if (m_StickyBomb != null && other.CanHoldBomb)
            {
                // The bomb is kept in a local; the check after AttachToPlayer confirms the other
                // player now holds this very bomb before this player lets it go and the pass sound
                // plays.
                ChuStickyBomb bomb = m_StickyBomb;
                bomb.AttachToPlayer(other);
                if (other.m_StickyBomb == bomb)
                {
                    AudioHelper.PlayAudio(AudioList.Sounds.CHU_PASS_BOMB);
                    DetachStickyBomb();
                }
            }
        }
        #endregion

        #region ServerPlayer
        /// <summary>
        /// Its type is what the ClientState cast depends on.
        /// </summary>
        public override BaseClientState CreateSyncState()
        {
            return new ChuClientState();
        }

        /// <summary>
        /// Back at the top, in its place on the cliff, with no chute; ready for the next jump.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // The bomb is released rather than carried into the next jump; detaching first clears
            // the reference and the icon.
            if (m_StickyBomb != null)
            {
                ChuStickyBomb bomb = m_StickyBomb;
                DetachStickyBomb();
                bomb.Release();
            }
            for (int i = 0; i < m_AttachedEffects.Count; i++)
            {
                // Objects already destroyed compare equal to null in Unity and are skipped.
                if (m_AttachedEffects[i] != null)
                {
                    Destroy(m_AttachedEffects[i]);
                }
            }
            m_AttachedEffects.Clear();
            if (m_Parachute != null)
            {
                Destroy(m_Parachute);
                m_Parachute = null;
            }

            m_PulledChute = false;
            m_IsQueued = false;
            // NaN so no slide to a slot happens before a new one is given.
            m_DesiredPos = float.NaN;
            m_Velocity = Vector2.zero;
            m_Input = Vector2.zero;
            m_PullTime = 0f;
            // Kinematic, so the engine never moves the player; FixedUpdate sets the position
            // itself.
            cachedRigidbody.isKinematic = true;
            GetComponent<Collider>().enabled = true;

            if (m_MovementFrame != null)
            {
                // Side by side along the top of the frame, in player order.
                float spacing = Mathf.Min(ChuRules.Instance.PlayerWidth, 2f * XBound / Mathf.Max(1, SceneContext.PlayerManager.PlayerCount));
                // Centred on 0: for 4 players with spacing 2 and IDs 0 to 3, X is -3, -1, 1 and 3;
                // Y is half the top bound.
                m_StartPosition = new Vector2((PlayerID - (SceneContext.PlayerManager.PlayerCount - 1) * 0.5f) * spacing, YBound * 0.5f);
                cachedTransform.localPosition = m_StartPosition;
                cachedTransform.localRotation = Quaternion.identity;
            }

            // WALKING turns the button off and FixedUpdate leaves the player still until the state
            // changes.
            ChangeState(EPlayerState.WALKING);
        }

        public override void ApplyCurrentBoosts(bool consume = true)
        {
            base.ApplyCurrentBoosts(consume);

            // The quick-chute boost picks the shorter hold; the length is copied to the client
            // state so both sides use the same value.
            m_ChutePullDuration = HasTypeOfBoost(BoostType.QuickParachute) ? ChuRules.Instance.QuickChutePullDuration : ChuRules.Instance.DefaultChutePullDuration;
            ClientState.PullDuration = m_ChutePullDuration;
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();
            // The default length, so a player who never gets boosts still has a pull duration.
            m_ChutePullDuration = ChuRules.Instance.DefaultChutePullDuration;
            ClientState.PullDuration = m_ChutePullDuration;
        }
        #endregion

        #region Chu
        /// <summary>
        /// The player rides in the frame from now on; its position is kept in the frame's space.
        /// </summary>
        public void SetMovementFrameTransform(Transform movementFrame)
        {
            m_MovementFrame = movementFrame;
            // With worldPositionStays false, the local position is kept as the offset inside the
            // frame; Reset then places the player properly.
            cachedTransform.SetParent(movementFrame, false);
        }

        /// <summary>
        /// The boosts bought for this round take effect, and are used up.
        /// </summary>
        public void ApplyAndClearCurrentBoost()
        {
            // Goes through ApplyCurrentBoosts, so the pull duration is refreshed along with the
            // boosts.
            ApplyCurrentBoosts(true);
        }

        public void ResetAnimationsBetweenRounds()
        {
            // Clears the last round's pending triggers so a leftover Jump, PullChute, Land or Dead
            // does not fire; then straightens the lean and starts idle.
            ResetAnimationTrigger("Jump");
            ResetAnimationTrigger("PullChute");
            ResetAnimationTrigger("Land");
            ResetAnimationTrigger("Dead");
            VisualsRoot.localRotation = Quaternion.identity;
            SetAnimationTrigger("Idle");
        }

        public void TriggerSeeCoin()
        {
            // Only the animation trigger; no state or velocity changes.
            SetAnimationTrigger("SeeCoin");
        }

        /// <summary>
        /// The tilt (as the player manager hands it on: the way to go) steers the fall, and leans
        /// the body: forward and back with the tilt's Y, to the sides with its X.
        /// </summary>
        public void SetVisualRotationFromGyro(Vector2 gyro)
        {
            // Example: (0.8, 0.9) has squared length 1.45 and is scaled to about (0.66, 0.75);
            // (0.3, 0.4) is kept as it is.
            m_Input = gyro;
            if (m_Input.sqrMagnitude > 1f)
            {
                m_Input.Normalize();
            }

            // The lean is applied only in these states; elsewhere the body keeps whatever rotation
            // it had.
            if (CurrentState == EPlayerState.FREE_MOVING || CurrentState == EPlayerState.PULLING_CHUTE)
            {
                VisualsRoot.localRotation = Quaternion.Euler(
                    m_Input.y * ChuRules.Instance.PlayerVisualRotationMaxX,
                    m_Input.x * ChuRules.Instance.PlayerVisualRotationMaxY,
                    -m_Input.x * ChuRules.Instance.PlayerVisualRotationMaxZ);
            }
        }

        /// <summary>
        /// Pressing the button starts pulling the chute; it opens once it has been held for the
        /// pull duration.
        /// </summary>
        public void ChuteButtonDown()
        {
            // Only from free fall, only while alive, and only with the button enabled:
            // OnFreeMovingEnter enables it, while WALKING, the open chute and Kill disable it. A
            // tumbling player cannot start a pull.
            if (CurrentState == EPlayerState.FREE_MOVING && IsAlive && ClientState.ActionButtonInteractable)
            {
                ChangeState(EPlayerState.PULLING_CHUTE);
            }
        }

        /// <summary>
        /// Letting go before the chute is open stops the pull.
        /// </summary>
        public void ChuteButtonUp()
        {
            // A release in any other state is ignored; leaving PULLING_CHUTE runs its exit
            // handler, which hides the progress bar.
            if (CurrentState == EPlayerState.PULLING_CHUTE)
            {
                ChangeState(EPlayerState.FREE_MOVING);
            }
        }

        private void OpenChute()
        {
            // Set before the state change, so the flag is already true when the PULLED_CHUTE
            // handler runs and when Land later reads it.
            m_PulledChute = true;
            ChangeState(EPlayerState.PULLED_CHUTE);
            KNEvents.Instance.Raise(new PlayerPulledChute { playerGUID = Guid });
        }
        #endregion

        #region Sticky bomb
        public void AttachStickyBomb(bool attach, ChuStickyBomb bomb)
        {
            // With attach false the reference is cleared whatever bomb was passed; the icon
            // follows the flag.
            m_StickyBomb = attach ? bomb : null;
            ClientState.ShowBombIcon = attach;
            if (attach)
            {
                KNEvents.Instance.Raise(new PickedUpBomb());
            }
        }

        public void DetachStickyBomb()
        {
            // Only forgets the bomb and hides the icon; the bomb itself is untouched, so callers
            // release it or pass it on.
            m_StickyBomb = null;
            ClientState.ShowBombIcon = false;
        }

        public void KillByStickyBomb()
        {
            // A player already dead is ignored, so a second blast does nothing; Kill releases the
            // bomb and reports the death, and DEAD starts the fall out of the bottom.
            if (IsAlive)
            {
                D.GameLog("Chu: " + PlayerData.PlayerName + " was blown up");
                Kill();
                ChangeState(EPlayerState.DEAD);
            }
        }

        public void AttachExplosion(GameObject explosion)
        {
            // Kept only so Reset can destroy it.
            m_AttachedEffects.Add(explosion);
        }

        public void AttachSmoke(GameObject smoke)
        {
            // Same list as the explosions; Reset destroys both.
            m_AttachedEffects.Add(smoke);
        }
        #endregion

        #region Landing
        /// <summary>
        /// Down on the ground: safely under an open chute, or in a crash that a player still alive
        /// does not survive.
        /// </summary>
        private void Land()
        {
            // A player under an open chute who was already blown up still crashes: a safe landing
            // needs both conditions.
            bool safe = m_PulledChute && IsAlive;
            Vector3 position = cachedTransform.position;
            // Snapped to the ground height in world space, since the last step may have carried
            // the player slightly below it.
            position.y = ChuRules.Instance.PlayerYPositionOnGround;
            cachedTransform.position = position;
            cachedTransform.localRotation = Quaternion.Euler(ChuRules.Instance.PlayerLocalRotationOnGround);
            m_Velocity = Vector2.zero;

            // Kill runs only for a live player, so one already dead from a bomb is not killed
            // twice and a safe lander is not killed at all.
            if (!safe && IsAlive)
            {
                Kill();
            }
            // LANDED gets no motion in FixedUpdate, so Land runs once per fall.
            ChangeState(EPlayerState.LANDED);

            D.GameLog("Chu: " + PlayerData.PlayerName + (safe ? " landed safely at x " : " crashed at x ") + cachedTransform.localPosition.x.ToString("0.00")
                + (float.IsNaN(m_DesiredPos) ? "" : " (landing slot " + m_DesiredPos.ToString("0.00") + ")"));

            if (safe)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.CHU_HIT_GROUND_SAFE);
                SetAnimationTrigger("Land");
                BaseClientState.UIState = UIClientStates.LOOK_AT_TV;
            }
            else
            {
                AudioHelper.PlayAudio(AudioList.Sounds.CHU_LAND);
                // The crack prefab may be unset; when it is present it joins the attached effects
                // so that Reset removes it.
                GameObject crack = ((ChuServerSpecificAssets)SceneContext.ServerSpecificAssets).PlayerDiedOnGroundCrack;
                if (crack != null)
                {
                    m_AttachedEffects.Add(Instantiate(crack, cachedTransform.position, Quaternion.identity));
                }
            }

            // Only the first landing that finds the flag clear picks the fox clip; later landings,
            // safe or not, play none.
            if (!ChuSceneContext.SpecificGameState.m_FoxPlayedReaction)
            {
                ChuSceneContext.SpecificGameState.m_FoxPlayedReaction = true;
                ChuSceneContext.SpecificGameState.PlayLandingReaction(safe ? m_SafeLandingFoxClip : m_CrashLandingFoxClip);
            }

            KNEvents.Instance.Raise(new PlayerLanded { safe = safe, player = this });
        }

        private void Kill()
        {
            // IsAlive goes false first; then the bomb is released, the progress bar hidden and the
            // button disabled, so a death during a pull leaves no bar behind.
            IsAlive = false;
            if (m_StickyBomb != null)
            {
                ChuStickyBomb bomb = m_StickyBomb;
                DetachStickyBomb();
                bomb.Release();
            }
            ChuSceneContext.SpecificServerUI.ShowPullingProgressBar(PlayerID, false);
            BaseClientState.ActionButtonInteractable = false;
            BaseClientState.UIState = ChuClientState.EClientUIState.DEAD_STATE;
            Died();
            KNEvents.Instance.Raise(new PlayerDied { playerGUID = Guid });
        }
        #endregion

        #region States
        private void OnWalkingEnter(FSMState fromState)
        {
            // The button is off while walking and stays off through the jump, since only
            // FREE_MOVING turns it on.
            BaseClientState.ActionButtonInteractable = false;
            SetAnimationParameter("MovementSpeed", 0f);
        }

        private void OnStartJumpEnter(FSMState fromState)
        {
            // Sound and animation only; the arc itself is computed in FixedUpdate.
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID);
            SetAnimationTrigger("Jump");
        }

        private void OnFreeMovingEnter(FSMState fromState)
        {
            // Also runs after a pull is let go or a tumble ends, so the button and the phone
            // screen come back then as well.
            BaseClientState.ActionButtonInteractable = true;
            BaseClientState.UIState = ChuClientState.EClientUIState.BUTTON_STATE;
        }

        private void OnPullingChuteEnter(FSMState fromState)
        {
            // Every new press starts the count from zero.
            m_PullTime = 0f;
            ChuSceneContext.SpecificServerUI.ShowPullingProgressBar(PlayerID, true);
            AudioHelper.PlayAudio(AudioList.Sounds.CHU_HALF_PULL);
        }

        private void OnPullingChuteExit(FSMState toState)
        {
            // Runs on every way out of the pull: letting go, the chute opening, or a blast that
            // switches to DEAD.
            ChuSceneContext.SpecificServerUI.ShowPullingProgressBar(PlayerID, false);
        }

        private void OnPulledChuteEnter(FSMState fromState)
        {
            BaseClientState.ActionButtonInteractable = false;
            BaseClientState.UIState = ChuClientState.EClientUIState.PULLED_STATE;
            // Vertical speed is zeroed so the climb out of the frame always starts from rest.
            m_Velocity.y = 0f;

            AudioHelper.PlayAudio(AudioList.Sounds.CHU_CHUTE_OPENING);
            SetAnimationTrigger("PullChute");
            ChuServerSpecificAssets assets = (ChuServerSpecificAssets)SceneContext.ServerSpecificAssets;
            // The chute object matches the boost; without a prefab no chute object is made and
            // Reset has nothing to destroy.
            GameObject chutePrefab = HasTypeOfBoost(BoostType.QuickParachute) ? assets.QuickParachutePrefab : assets.DefaultParachutePrefab;
            if (chutePrefab != null)
            {
                // Parented to VisualsRoot so it leans with the body; Reset destroys it.
                m_Parachute = Instantiate(chutePrefab, VisualsRoot, false);
            }
        }

        private void OnTumblingEnter(FSMState fromState)
        {
            // A random length between min and max, counted down in FixedUpdate.
            m_TumbleTimeLeft = Random.Range(ChuRules.Instance.TumbleDurationMin, ChuRules.Instance.TumbleDurationMax);
            BaseClientState.UIState = ChuClientState.EClientUIState.TUMBLING_STATE;
        }

        private void OnDeadEnter(FSMState fromState)
        {
            // Only the animation; the fall, queueing and landing of a dead player happen in
            // FixedUpdate.
            SetAnimationTrigger("Dead");
        }
        #endregion
    }
}
