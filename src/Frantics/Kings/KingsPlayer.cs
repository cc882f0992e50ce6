/*
 * Drives one player in the Kings mode as a state machine built in Awake, where each state's enter
 * and exit handlers switch the movement, smash and air-control components, rigidbody flags,
 * animations and client UI state. Physics contacts move the player between states: touching ground
 * while airborne returns to free movement, and a fast airborne hit on another player knocks that
 * player into the air. Each bump is recorded on both players in a per-opponent time table, giving
 * a short cooldown per pair. FixedUpdate holds the body on the z = 0 plane every physics step.
 */
using System.Collections.Generic;
using UnityEngine;
using Frantics.UIClient;
using GalvoNor;
using Frantics.Core;
using Frantics.Avatars;

namespace Frantics.Kings
{
    public class KingsPlayer : Frantics.PlayerComponents.ServerPlayer, IKingsSceneContextInjector
    {
        /// <summary>
        /// Numbering starts at 3, so FREE_MOVING through LOSE take the values 4 to 8.
        /// </summary>
        public enum EPlayerState
        {
            IDLE = 3,
            FREE_MOVING,
            AIRBORNE,
            IN_CANNON,
            WIN_ON_PLATFORM,
            LOSE
        }

        #region DEPENDENCIES //////////////////////////////////////////////////////////////////
        public KingsSceneContext KingsSceneContext { get; set; }

        public KingsPlayerSmash KingsPlayerSmash { get { return m_PlayerSmash; } }
        [SerializeField]
        private GameObject m_PlayerBumpEffectPrefab;
        #endregion ////////////////////////////////////////////////////////////////////////////

        #region VARIABLES /////////////////////////////////////////////////////////////////////
        KingsPlayerSmash            m_PlayerSmash;
        KingsPlayerAirControl       m_PlayerAirControl;
        [SerializeField]
        AvatarItemAttacher          m_JugglingClub;
        public GameObject   JugglingClub { get { return m_JugglingClub.gameObject; } }
        Collider            m_Collider;
        public Collider Collider { get { return m_Collider; } }
        int                         m_GroundLayer;
        /// <summary>
        /// Gates OnCollisionEnter entirely: IDLE clears it, while FREE_MOVING and Reset set it
        /// again.
        /// </summary>
        private bool m_CanRecieveCollision = true;
        private float               m_TimeSinceLastVibration = 0f;

        /// <summary>
        /// Direction the player entered the cannon from. A positive dot product with up selects the
        /// "A" sitting and launch animations, otherwise the "Back" ones.
        /// </summary>
        public Vector3 CannonEnterVector3 = Vector3.zero;
        #endregion ////////////////////////////////////////////////////////////////////////////

        private bool m_CanShootFromCannon = true;
        /// <summary>
        /// Last Time.time at which this player bumped, or was bumped by, each other player. Both
        /// players write to it, and it feeds the 0.1 second cooldown in OnCollisionEnter.
        /// </summary>
        private Dictionary<Frantics.PlayerComponents.ServerPlayer, float> m_CollisionHistory = new Dictionary<Frantics.PlayerComponents.ServerPlayer,float>();

        public bool CanShootFromCannon
        {
            get { return m_CanShootFromCannon; }
            set { m_CanShootFromCannon = value; }
        }

        //////////////////////////////////////////////////////////////////////////////////////////

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            // Layer index compared against the hit collider's layer to tell ground contacts from
            // contacts with players.
            m_GroundLayer = LayerMask.NameToLayer("GameplayGround");

            m_PlayerSmash       = GetComponent<KingsPlayerSmash>();
            m_PlayerAirControl  = GetComponent<KingsPlayerAirControl>();
            m_Collider          = GetComponent<Collider>();

            // Each state is registered with its update, enter and exit handlers in that order, and
            // null means the state has no such handler.
            CreateState(EPlayerState.IDLE, null, OnIdleEnter, null);
            CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
            CreateState(EPlayerState.AIRBORNE, null, OnEnterAirborneState, OnExitAirborneState);
            CreateState(EPlayerState.IN_CANNON, null, OnEnterInCannonState, OnExitInCannonState);
            CreateState(EPlayerState.WIN_ON_PLATFORM, OnWinOnPlatformUpdate, OnWinOnPlatformEnter, OnWinOnPlatformExit);
            CreateState(EPlayerState.LOSE, null, OnLoseEnter, null);
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // The club is attached and tinted with the avatar colour once player data is
            // available.
            AttachItem(m_JugglingClub);
            MaterialPropertyChanger.Instance.SetColor(m_JugglingClub.GetComponentInChildren<MeshRenderer>(), "_Tint", PlayerData.AvatarColor);
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // Keep player in the same plane
            Vector3 newPos = cachedTransform.position;
                newPos.z = 0;
            cachedTransform.position = newPos;
            // The centre of mass sits halfway up the capsule and is recomputed every step because
            // the cannon state changes the height: height 1 gives 0.5 and height 2 gives 1. The
            // cast requires the player's collider to be a CapsuleCollider.
            cachedRigidbody.centerOfMass = Vector3.up * ((CapsuleCollider)Collider).height * 0.5f;
        }

        #region STATE METHODS /////////////////////////////////////////////////////////////////
        private void OnWinOnPlatformEnter(FSMState fromState)
        {
            cachedTransform.rotation = Quaternion.Euler(Vector3.zero);
            // Kinematic with interpolation off, so positions written to the transform here and in
            // OnWinOnPlatformUpdate show up directly. OnWinOnPlatformExit turns interpolation back
            // on.
            cachedRigidbody.isKinematic = true;
            cachedRigidbody.interpolation = RigidbodyInterpolation.None;
            cachedRigidbody.velocity = Vector3.zero;
            cachedTransform.rotation = Quaternion.identity;
            ResetTriggers();
            AvatarView.TriggerAnimation("Win");
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID, false);
            BaseClientState.UIState = Frantics.UIClient.UIClientStates.WIN_ROUND;
        }

        private void OnWinOnPlatformUpdate()
        {
            // While round results are shown, the winner is pinned at local height 0.39, the same
            // height KingsPlayerManager uses when placing winners on the platform, and kept
            // upright.
            if(KingsSceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.ROUND_RESULT)
            {
                cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, 0.39f, cachedTransform.localPosition.z);
                cachedTransform.rotation = Quaternion.identity;
            }
        }

        private void OnWinOnPlatformExit(FSMState toState)
        {
            cachedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }

        private void OnLoseEnter(FSMState fromState)
        {
            // Losers stop colliding with other players, except those sitting in a cannon, which
            // EnableCollisionWithPlayers leaves unchanged.
            EnableCollisionWithPlayers(false);
            BaseClientState.UIState = Frantics.UIClient.UIClientStates.LOSE_ROUND;
        }

        private void OnIdleEnter(FSMState fromState)
        {
            // Idle freezes the body and turns off movement, smash and collision handling, so the
            // player neither moves nor reacts until another state turns them back on.
            cachedRigidbody.isKinematic = true;
            m_PlayerMovementController.SetActive(false);
            m_PlayerSmash.SetActive(false);
            m_CanRecieveCollision = false;
            ResetTriggers();
            AvatarView.TriggerAnimation("FreeMoving");
        }

        private void OnFreeMovingEnter(FSMState fromState)
        {
            ResetTriggers();
            AvatarView.TriggerAnimation("FreeMoving");
            cachedRigidbody.isKinematic = false;
            m_CanRecieveCollision = true;
            ClientState.UIState = Frantics.UIClient.UIClientStates.ACTION_BUTTON;
            m_PlayerMovementController.SetActive(true);
            m_PlayerSmash.SetActive(true);
        }

        private void OnFreeMovingUpdate()
        {
            // Speed is the squared velocity divided by 19, but only while the X input exceeds 0.01
            // in magnitude. For example, velocity (3, 4, 0) gives 25 / 19 ≈ 1.32, while a player
            // sliding with no input gets 0.
            float speed = Mathf.Abs(m_PlayerMovementController.CurrentMovement.GetCalculatedX()) > 0.01f ? cachedRigidbody.velocity.sqrMagnitude / 19f : 0;
            AvatarView.SetParameter("Speed", speed);
        }

        private void OnFreeMovingExit(FSMState toState)
        {
            // Speed is cleared so the next state's animation does not start from a running value.
            AvatarView.SetParameter("Speed", 0);
        }

        private void OnEnterAirborneState(FSMState fromState)
        {
            // When the player leaves a cannon, the cannon is told to release them and the launch
            // animation is chosen from the entry direction. Any other way into the air plays the
            // hit animation.
            if (fromState == EPlayerState.IN_CANNON)
            {
                KNEvents.Instance.Raise<KingsCannon.Kings_UnmountPlayerFromCannonEvent>(new KingsCannon.Kings_UnmountPlayerFromCannonEvent { PlayerId = PlayerID } );
                AvatarView.TriggerAnimation(Vector3.Dot(Vector3.up, CannonEnterVector3) > 0 ? "Launch A" : "Launch Back");
            }
            else
                AvatarView.TriggerAnimation("Being Hit");

            ClientState.UIState = Frantics.UIClient.UIClientStates.ACTION_BUTTON;
            // Rotation stays unfrozen while airborne. OnCollisionEnter accepts a ground landing
            // only while this flag is off.
            cachedRigidbody.freezeRotation = false;
            // Air steering replaces ground movement for the flight, and smash stays available.
            m_PlayerAirControl.SetActive(true);
            m_PlayerMovementController.SetActive(false);
            m_PlayerSmash.SetActive(true);
        }

        private void OnExitAirborneState(FSMState toState)
        {
            m_PlayerAirControl.SetActive(false);
            // The player turns to face along the horizontal velocity: positive x gives +90° around
            // Y, while zero or negative x gives -90°. Rotation is then frozen again for ground
            // movement.
            Vector3 rot = (cachedRigidbody.velocity.x > 0 ? Vector3.up : Vector3.down) * 90;
            cachedTransform.rotation = Quaternion.Euler(rot);
            cachedRigidbody.freezeRotation = true;
            cachedRigidbody.isKinematic = false;
            cachedTransform.rotation = Quaternion.Euler(rot);
        }

        private void OnEnterInCannonState(FSMState fromState)
        {
            m_PlayerMovementController.SetActive(false);
            m_PlayerSmash.SetActive(false);
            // The launcher UI is selected, but it is interactable only during a live round or in
            // practice.
            ClientState.ActionLauncherInteractable = SceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.ROUND || SceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.PRACTICE;
            ClientState.UIState = UIClientStates.ACTION_LAUNCHER;
            // A positive upward component of the entry vector, or any active boost, selects the
            // "A" pose and hides the face mask. Otherwise the back pose hides the sack.
            bool cannonDot = Vector3.Dot(Vector3.up, CannonEnterVector3) > 0;
            if (HasAnyBoost)
                cannonDot = true;
            AvatarView.TriggerAnimation(cannonDot ? "Sitting A" : "Sitting Back");
            AvatarView.SetAnimalSectionVisible(cannonDot ? PlayerAvatarView.AnimalSection.FaceMask : PlayerAvatarView.AnimalSection.Sack, false);
            CapsuleCollider collider = GetComponent<CapsuleCollider>();
            // While seated, the capsule has height 2 centred on the origin. OnExitInCannonState
            // restores height 1 centred at 0.5, and FixedUpdate moves the centre of mass to match.
            collider.height = 2;
            collider.center = new Vector3(0, 0, 0);
        }

        private void OnExitInCannonState(FSMState toState)
        {
            // All three sections are shown again, whichever one was hidden on entry.
            AvatarView.SetAnimalSectionVisible(PlayerAvatarView.AnimalSection.Sack, true);
            AvatarView.SetAnimalSectionVisible(PlayerAvatarView.AnimalSection.HeadBag, true);
            AvatarView.SetAnimalSectionVisible(PlayerAvatarView.AnimalSection.FaceMask, true);
            CapsuleCollider collider = GetComponent<CapsuleCollider>();
            collider.height = 1;
            collider.center = new Vector3(0, 0.5f, 0);
        }
        #endregion ////////////////////////////////////////////////////////////////////////////

        public override void Reset()
        {
            base.Reset();
            
            // Raised every time, so a player reset while seated is also released from its cannon.
            KNEvents.Instance.Raise<KingsCannon.Kings_UnmountPlayerFromCannonEvent>(new KingsCannon.Kings_UnmountPlayerFromCannonEvent { PlayerId = PlayerID });

            cachedRigidbody.isKinematic = true;
            m_CanRecieveCollision = true;
            m_PlayerMovementController.SetActive(false);
            EnableCollisionWithPlayers(true);
            // The player is reparented under the scene context and keeps its local pose, which
            // undoes the platform parenting that winners receive in KingsPlayerManager.
            cachedTransform.SetParent(KingsSceneContext.cachedTransform, false);
        }

        /// <summary>
        /// Clears pending triggers so one set in an earlier state cannot fire after a state change.
        /// </summary>
        private void ResetTriggers()
        {
            AvatarView.ResetAnimationTrigger("FreeMoving");
            AvatarView.ResetAnimationTrigger("Hit");
            AvatarView.ResetAnimationTrigger("Launch A");
        }

        public override void EnableMovement()
        {
            base.EnableMovement();

            // The base call turns movement on, but ground movement is allowed only in FREE_MOVING,
            // so in any other state the controller is switched back off.
            if(CurrentState != EPlayerState.FREE_MOVING)
            {
                m_PlayerMovementController.SetActive(false);
            }
        }

        #region COLLISIONS /////////////////////////////////////////////////////////////////
        public void OnCollisionEnter(Collision collision)
        {
            if (!m_CanRecieveCollision)
                return;

            if (collision.collider.gameObject.layer == m_GroundLayer)
            {

                if (CurrentState == EPlayerState.AIRBORNE)
                { 
                    if (!cachedRigidbody.freezeRotation)
                    {
                        // An angle of at most 90 degrees means the contact normal has no downward
                        // component, so ground touched from above or from the side ends the
                        // flight.
                        if (Vector3.Angle(collision.contacts[0].normal, Vector3.up) <= 90)
                        {
                            ChangeState(EPlayerState.FREE_MOVING);
                        }
                    }
                }
            }
            else
            {    
                PlayerComponents.ServerPlayer player = collision.collider.gameObject.GetComponent<PlayerComponents.ServerPlayer>();

                if (player != null)
                {
                    // A bump needs this player to be airborne and at least 0.1 s past the last
                    // bump with the same opponent. A pair with no bump yet reads time 0, so their
                    // first hit passes once the game clock is past 0.1 s.
                    if (CurrentState == EPlayerState.AIRBORNE && Time.time - GetLastCollisionTimeStampWithPlayer(player) > 0.1f)
                    {
                        // Squared speed above 8, which is a speed above about 2.83.
                        if (cachedRigidbody.velocity.sqrMagnitude > 8)
                        {
                            ((Frantics.Kings.KingsPlayer)player).AddCollisionEntry(this);
                            AddCollisionEntry(player);

                            // An opponent that is not already airborne is launched only if it has
                            // stayed in its current state for more than 0.5 s.
                            if (player.CurrentState != EPlayerState.AIRBORNE && player.CurrentStateTime > 0.5f)   // Player is juggling
                                player.ChangeState(EPlayerState.AIRBORNE);

                            // Reflecting across the up axis flips the vertical part of the negated
                            // contact normal and keeps its horizontal part.
                            Vector3 reflection = Vector3.Reflect(-collision.contacts[0].normal, Vector3.up);
                            // The strength blends from PlayerVsPlayerExtraForce.x to .y by squared
                            // speed divided by 200, which Lerp clamps to 0..1: a squared speed of
                            // 100 gives the midpoint, and 200 or more gives .y. Five units of lift
                            // are then added, and ExtraForceClamp keeps the vertical part between
                            // 0 and 15.
                            Vector3 force = ExtraForceClamp(reflection * Mathf.Lerp(KingsSceneContext.KingsRules.PlayerVsPlayerExtraForce.x, KingsSceneContext.KingsRules.PlayerVsPlayerExtraForce.y, (cachedRigidbody.velocity.sqrMagnitude) / 200) + Vector3.up * 5);
                            player.cachedRigidbody.AddForce(force, ForceMode.Impulse);

                            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PLAYERCOLLISION, AvatarInfo.AvatarID);
                            AudioHelper.PlayAudio(AudioList.Sounds.KINGS_BUMP);

                            // The effect spawns at the first contact point and is destroyed after
                            // 2.5 s.
                            GameObject bumpEffect = Instantiate(m_PlayerBumpEffectPrefab);
                            bumpEffect.transform.position = collision.contacts[0].point;
                            Destroy(bumpEffect, 2.5f);

                            // The attacker loses all velocity and spin once the impulse has been
                            // delivered to the opponent.
                            cachedRigidbody.velocity = Vector3.zero;
                            cachedRigidbody.angularVelocity = Vector3.zero;
                        }
                    }
                }
            }
        }

        private Vector3 ExtraForceClamp(Vector3 force)
        {
            // Only the vertical component is limited, to the range 0..15, so a knock never pushes
            // downward. The horizontal parts pass through unchanged.
            return new Vector3(force.x, Mathf.Clamp(force.y, 0, 15), force.z);
        }

        public void EnableCollisionWithPlayers(bool enabled)
        {
            Collider collider = GetComponent<Collider>();
            // Players sitting in a cannon are skipped. For every other listed player, the ignore
            // flag between the two colliders is set to the opposite of enabled.
            foreach (Frantics.PlayerComponents.ServerPlayer player in KingsSceneContext.PlayerManager.Players)
            {
                if (player.CurrentState == EPlayerState.IN_CANNON)
                    continue;
                Physics.IgnoreCollision(collider, player.GetComponent<Collider>(), !enabled);
            }
        }

        public void AddCollisionEntry(Frantics.PlayerComponents.ServerPlayer otherPlayer)
        {
            // Existing entries are overwritten, so only the latest bump time per opponent is kept.
            if(m_CollisionHistory.ContainsKey(otherPlayer))
            {
                m_CollisionHistory[otherPlayer] = Time.time;
            }
            else
            {
                m_CollisionHistory.Add(otherPlayer, Time.time);
            }
        }

        public float GetLastCollisionTimeStampWithPlayer(Frantics.PlayerComponents.ServerPlayer otherPlayer)
        {
            if (m_CollisionHistory.ContainsKey(otherPlayer))
                return m_CollisionHistory[otherPlayer];

            // Returns 0 when the two players have never bumped.
            return 0.0f;
        }
        #endregion

        public KingsClientState ClientState { get { return (KingsClientState)BaseClientState; } }

        public override Frantics.UIClient.BaseClientState CreateSyncState()
        {
            return new KingsClientState();
        }
    }
}
