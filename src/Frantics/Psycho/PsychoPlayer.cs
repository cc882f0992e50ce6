/*
 * Server-side player for a round where players ride unicycles carrying a lance. It spawns the
 * lance, stacks collected donuts along it, and trades or drops donuts when players collide. A
 * state machine built in Awake moves between idle, free moving and end of round, toggling
 * movement, animation triggers and the client's UI state. A collision enters through
 * HitOtherPlayer on the player who hit, which calls HitByLanceTip on the player who was hit. Both
 * move donuts through ReleaseDonut and the shared m_CollectedDonuts list, whose order sets each
 * donut's slot on the lance. ApplyCurrentBoosts rebuilds boosted settings from scratch, and Reset
 * undoes the ragdoll set up by Kill.
 */
using Frantics.Avatars;
using Frantics.Boosts;
using Frantics.Particles;
using Frantics.UIClient;
using GalvoNor;
using LansaRex.CameraSystem;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Psycho
{
    public class PsychoPlayer : Frantics.PlayerComponents.ServerPlayer, IPsychoSceneContextInjector
    {
        /// <summary>
        /// The three states are created in Awake. Reset returns to idle with
        /// ChangeState(m_IdleState), and HitOtherPlayer compares CurrentState with
        /// m_FreeMovingState so collisions count only while riding.
        /// </summary>
        private FSMState m_IdleState;
        private FSMState m_FreeMovingState;
        private FSMState m_EndOfRoundState;

        /// <summary>
        /// Replaced by a new instance when the SuperLance boost is applied, so read the lance
        /// through this field rather than caching it. Every Update turns the unicycle, visuals and
        /// lance collider to this lance's forward.
        /// </summary>
        private PsychoLance m_Lance = null;

        [Header("Lance")]
        [SerializeField]
        private Transform m_Pivot;

        [SerializeField]
        private Transform m_LanceCollider;

        [Header("Unicycle")]
        [SerializeField]
        private Animator m_UnicycleAnimator;
        [SerializeField]
        private Transform m_UnicycleRootTransform;

        /// <summary>
        /// Holds the unicycle attachment. When the speed boost is applied, its first child is
        /// destroyed and replaced.
        /// </summary>
        [SerializeField]
        private Transform m_AttachmentParent;

        [SerializeField]
        private GameObject m_SpeedUnicycleAttachmentPrefab;

        /// <summary>
        /// Starts as an empty settings object. OnPlayerInitialized sets it to the rules' normal
        /// settings, and so does the start of every ApplyCurrentBoosts call; the SuperLance boost
        /// swaps in the super settings.
        /// </summary>
        private PsychoLanceSettings m_CurrentLanceSettings = new PsychoLanceSettings();

        /// <summary>
        /// Read from the movement controller in Awake, before any boost, so ApplyCurrentBoosts can
        /// restore it before applying the speed boost.
        /// </summary>
        private float m_StartAccelVal;

        private Quaternion m_WheelRotation = Quaternion.identity;

        /// <summary>
        /// Captured in Awake so Reset can restore the constraints after Kill clears them all.
        /// </summary>
        private RigidbodyConstraints m_DefaultConstraints;

        /// <summary>
        /// Kept so the speed trail can be stopped on the next ApplyCurrentBoosts call and on
        /// destroy.
        /// </summary>
        private FranticsParticleSystem m_TrailParticles;

        /// <summary>
        /// Order matters here. Index i sets a donut's slot on the lance, and the transfer loop in
        /// HitByLanceTip and ReleaseDonuts both take from the end of the list first.
        /// </summary>
        private List<PsychoDonut> m_CollectedDonuts = new List<PsychoDonut>();

        /// <summary>
        /// Time of the last periodic refresh in Update, which resends the explosive donut count at
        /// most once per second.
        /// </summary>
        private float m_LastDonutCountUpdateTimeStamp;

        private bool m_ActionButtonDisabledInTutorial = false;

        /// <summary>
        /// Written both when this player hits someone and when it is hit, so the 0.1 second guard
        /// in HitOtherPlayer applies in both cases.
        /// </summary>
        private float m_LastCollisionWithOtherPlayerTimeStamp;

        /// <summary>
        /// Speed boosters whose area the player is inside. Entries are unique, and only the closest
        /// one pushes the player each physics step; Reset replaces the list.
        /// </summary>
        private List<PsychoSpeedBooster> m_InsideSpeedBoosters = new List<PsychoSpeedBooster>();

        private bool m_HasDefuseKit = false;

        private Collider[] m_CachedColliders;
        public bool HasDefuseKit
        {
            get
            {
                return m_HasDefuseKit;
            }
        }

        /// <summary>
        /// Fetched lazily, including inactive children, and fetched again if the cached array is
        /// empty. Kill and Reset use it to turn the colliders off and back on.
        /// </summary>
        public Collider[] cachedColliders
        {
            get
            {
                if (m_CachedColliders == null || m_CachedColliders.Length == 0)
                {
                    m_CachedColliders = GetComponentsInChildren<Collider>(true);
                }

                return m_CachedColliders;
            }
        }

        public int NumDonuts
        {
            get
            {
                return m_CollectedDonuts.Count;
            }
        }
        public PsychoSceneContext PsychoSceneContext { get; set; }

        /// <summary>
        /// The number of explosive donuts recorded before donuts are released
        /// </summary>
        private int m_NumExplosiveDonutsBeforeLoss;
        /// <summary>
        /// Compares the recorded number of explosive donuts with the current number and plays a voice line if it differs as checked.
        /// </summary>
        private void CheckIfLostExplosiveDonut()
        {
            if (m_NumExplosiveDonutsBeforeLoss < GetExplosiveDonutCount())
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, AvatarInfo.AvatarID);
            }
        }

        public enum EPlayerState
        {
            /// <summary>
            /// Values start at 3, so FREE_MOVING is 4 and END_OF_ROUND is 5; CurrentState is
            /// compared with these values directly.
            /// </summary>
            IDLE = 3,
            FREE_MOVING,
            END_OF_ROUND
        }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            m_StartAccelVal = m_PlayerMovementController.Acceleration;

            // The body starts kinematic, and Kill is what switches that off. Constraints are saved
            // next so Reset can restore them.
            cachedRigidbody.isKinematic = true;
            m_DefaultConstraints = cachedRigidbody.constraints;

            m_IdleState = CreateState(EPlayerState.IDLE, OnIdleUpdate, OnIdleEnter, null);
            m_FreeMovingState = CreateState(EPlayerState.FREE_MOVING, OnFreeMovingUpdate, OnFreeMovingEnter, OnFreeMovingExit);
            // Only the free moving state pushes the player with speed boosters, so the fixed
            // update hook is attached to that state alone.
            m_FreeMovingState.onFixedUpdateState += OnFreeMovingFixedUpdate;


            m_EndOfRoundState = CreateState(EPlayerState.END_OF_ROUND, null, OnEndOfRoundEnter, null);

        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Keeps the player's own body collider from colliding with its own lance collider.
            Physics.IgnoreCollision(GetComponent<Collider>(), m_LanceCollider.GetComponentInChildren<Collider>());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_TrailParticles != null)
            {
                ParticleHelper.StopParticleSystem(m_TrailParticles);
            }
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // Raised again in Reset, which turns bounds keeping back on for the next round.
            KNEvents.Instance.Raise(new PsychoBoundsManager.KeepObjectInBounds() { objTransform = transform });

            m_CurrentLanceSettings = PsychoRules.Instance.NormalLanceSettings;

            // The lance is parented to the player's parent, not to the player, so it is a sibling
            // object. Update then copies the lance's forward onto the player's visuals.
            m_Lance = GameObject.Instantiate(((PsychoServerSpecificAssets)SceneContext.ServerSpecificAssets).LancePrefab, cachedTransform.parent);
            m_Lance.name = cachedTransform.name + "_Lance";
            m_Lance.Initialize(this, m_CurrentLanceSettings.RotateLance, m_CurrentLanceSettings.LancePowerMoveDuration, m_CurrentLanceSettings.LancePowerMoveCooldown, m_CurrentLanceSettings.LanceRotationSpeed, m_CurrentLanceSettings.LancePowerMoveRotationSpeed);

            //Update player references in sub-objects
            PlayerColoredRenderer renderer = m_Lance.GetComponentInChildren<PlayerColoredRenderer>();
            renderer.SetPlayer(PlayerData);
            renderer = m_AttachmentParent.GetComponentInChildren<PlayerColoredRenderer>();
            renderer.SetPlayer(PlayerData);

            m_PlayerMovementController.SetActive(true);

            //Calculate visual offset
            float dist = (new Vector3(cachedTransform.position.x, 0, cachedTransform.position.z) - new Vector3(m_Pivot.position.x, 0, m_Pivot.position.z)).magnitude;
            m_VisualParent.localPosition -= Vector3.forward * (dist);
            CapsuleCollider col = cachedGameObject.GetComponent<CapsuleCollider>();
            Vector3 colPos = col.center;
            colPos.z = -dist;
            col.center = colPos;
        }

        protected override void UpdateAimingArrow()
        {
            if (CurrentState == EPlayerState.FREE_MOVING)
            {
                // Atan2 gives the input's angle from the x axis, and subtracting 90 makes straight
                // up zero. Input (0, 1) gives 0 and an identity rotation; input (1, 0) gives -90,
                // which the negated Euler turns into a 90 degree yaw.
                float angle = Mathf.Atan2(m_PlayerMovementController.LastInputDirection.y, m_PlayerMovementController.LastInputDirection.x) * Mathf.Rad2Deg - 90f;

                // The input magnitude is passed as the force, so zero input gives zero force.
                ArrowIndicator.SetManualRotationAndForce(Quaternion.Euler(0f, -angle, 0f), m_PlayerMovementController.LastInputDirection.magnitude);
                ArrowIndicator.SetGyroState(!m_PlayerMovementController.IsDeviceUpsideDown);

            }
            else
            {
                // Outside free moving, the arrow is reset to no rotation and no force.
                ArrowIndicator.SetManualRotationAndForce(Quaternion.identity, 0);
                ArrowIndicator.SetGyroState(true);
            }


        }

        #region Idle State
        private void OnIdleEnter(FSMState fromState)
        {
            DisableMovement();
            SetAnimationTrigger("Idle");

            // The client shows an empty UI while idle; free moving switches it to the action
            // button.
            ClientState.UIState = UIClientStates.EMPTY;
        }

        private void OnIdleUpdate()
        {

        }
        #endregion //Idle State

        #region FreeMoving State

        private void OnFreeMovingEnter(FSMState fromState)
        {
            EnableMovement();

            SetAnimationTrigger("Game");

            // OnFreeMovingUpdate then keeps this button interactable only while the lance can
            // power move.
            ClientState.UIState = UIClientStates.ACTION_BUTTON;
        }

        private void OnFreeMovingFixedUpdate()
        {
            //Apply speed booster force, if any
            PsychoSpeedBooster closestSpeedBooster = null;
            // Squared distance is enough to find the nearest booster. For boosters at squared
            // distances 4 and 9, only the first one pushes.
            float closestDist = float.MaxValue;

            for (int i = 0; i < m_InsideSpeedBoosters.Count; i++)
            {
                float dst = Vector3.SqrMagnitude(m_InsideSpeedBoosters[i].cachedTransform.position - cachedTransform.position);

                if (dst < closestDist)
                {
                    closestDist = dst;
                    closestSpeedBooster = m_InsideSpeedBoosters[i];
                }
            }

            if (closestSpeedBooster != null)
            {
                // Overlapping boosters don't stack, and the push is scaled by the fixed time step
                // on each physics step.
                cachedRigidbody.AddForce(closestSpeedBooster.GetPushForce() * Time.fixedDeltaTime);
            }
        }

        private void OnFreeMovingUpdate()
        {
            ClientState.ActionButtonInteractable = m_Lance.CanDoPowerMove();

            // Animation speed follows the body's actual speed times the rules' factor; for
            // example, a speed of 4 with a factor of 0.5 sets 2.
            m_UnicycleAnimator.SetFloat("Speed", cachedRigidbody.velocity.magnitude * PsychoRules.Instance.UnicycleAnimationSpeedFactor);
        }

        private void OnFreeMovingExit(FSMState toState)
        {
            m_UnicycleAnimator.SetFloat("Speed", 0f);

            // Leaving free moving cancels any power move in progress.
            m_Lance.CancelPowerMove();
        }
        #endregion //FreeMoving State

        #region EndOfRound State

        private void OnEndOfRoundEnter(FSMState fromState)
        {
            m_PlayerMovementController.SetActive(false);

            DisableMovement();

            ClientState.UIState = UIClientStates.EMPTY;
        }
        #endregion //EndOfRound State

        /// <summary>
        /// Assigns points earned this round. 
        /// Uses the amount of donuts the player has, with the valuable donut counting for its full value. Doubled when the player has the double score boost
        /// </summary>
        public void AssignPointsForRound()
        {
            // Each donut counts one point, and the valuable donut adds its value minus one, so it
            // counts for its full value once. With 4 donuts, one of them valuable, and a value of
            // 5, the extra is 4 and the total is 8, or 16 with the double score boost.
            PsychoDonut hasPointsingDonut = m_CollectedDonuts.Find(d => d.IsValuable);

            //Also assign points for the valuable donut
            int extraPointsForWinning = 0;
            if (hasPointsingDonut != null)
            {
                extraPointsForWinning = PsychoRules.Instance.ValuableDonutValue - 1;
            }
            int toAdd = m_CollectedDonuts.Count + extraPointsForWinning;

            if (HasTypeOfBoost(BoostType.DoubleScore))
            {
                toAdd *= 2;
            }

            // Points go out as an event carrying the player's index and the current round; no
            // score is written here.
            KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
            {
                PlayerIndex = SceneContext.PlayerManager.GetPlayerIndex(Guid),
                Addition = toAdd,
                RoundNumber = PsychoSceneContext.GameState.CurrentRound
            });
        }

        public void OnButtonPressed()
        {
            // The lance decides whether a power move can start; OnFreeMovingUpdate mirrors the
            // same check on the client's button.
            m_Lance.PowerMove();
        }

        public void SetWheelRotation(Vector3 eulerRot)
        {
            m_WheelRotation = Quaternion.Inverse(Quaternion.Euler(eulerRot.x, eulerRot.y, eulerRot.z));
        }

        public override void ApplyCurrentBoosts(bool consume = true)
        {
            //Clear all boosted settings first
            m_PlayerMovementController.Acceleration = m_StartAccelVal;

            if (m_TrailParticles != null)
            {
                ParticleHelper.StopParticleSystem(m_TrailParticles);
            }

            m_CurrentLanceSettings = PsychoRules.Instance.NormalLanceSettings;

            m_HasDefuseKit = false;

            // Existing boost items are removed before the loop, which then attaches one BoostItem
            // for each owned boost.
            RemoveAllBoosts(false);

            foreach (BoostType boost in PlayerData.OwnBoosts)
            {
                switch (boost)
                {
                    case BoostType.SpeedUnicycle:

                        //Let the unicycle's acceleration sting off a bit faster
                        m_PlayerMovementController.Acceleration = PsychoRules.Instance.SpeedUnicycleAcceleration;

                        //Play a trailing particle effect
                        m_TrailParticles = ParticleHelper.PlayParticleSystem(PsychoRules.Instance.SpeedUnicycleTrailEffect, cachedTransform.position, Vector3.up, -1f, true, null, false);

                        // Parenting the trail to the player makes it follow the unicycle.
                        m_TrailParticles.cachedTransform.parent = cachedTransform;

                        //Remove any existing attachment
                        if (m_AttachmentParent != null)
                        {
                            // Only the first child of the attachment parent is replaced.
                            Transform existingAttachment = m_AttachmentParent.GetChild(0);

                            if (existingAttachment != null)
                            {
                                Destroy(existingAttachment.gameObject);
                            }
                        }

                        //Instantiate the new attachment
                        GameObject boostedAttachment = GameObject.Instantiate(m_SpeedUnicycleAttachmentPrefab, m_AttachmentParent);
                        boostedAttachment.transform.localPosition = Vector3.zero;
                        boostedAttachment.transform.localRotation = Quaternion.identity;
                        boostedAttachment.transform.localScale = Vector3.one;

                        //Update player references in sub-objects
                        var renderer = boostedAttachment.GetComponentInChildren<PlayerColoredRenderer>();
                        // The new attachment's renderer receives PlayerData, like the renderers
                        // set up in OnPlayerInitialized.
                        renderer.SetPlayer(PlayerData);
                        break;

                    case BoostType.SuperLance:
                        // The old lance is destroyed and a super lance is built with the super
                        // settings. SetDonutPositionsOnLance, which runs every Update, parents the
                        // collected donuts to the new lance's collection root.
                        m_CurrentLanceSettings = PsychoRules.Instance.SuperLanceSettings;

                        //Remove lance
                        if (m_Lance != null)
                        {
                            Destroy(m_Lance.cachedGameObject);
                        }

                        m_Lance = GameObject.Instantiate(((PsychoServerSpecificAssets)SceneContext.ServerSpecificAssets).SuperLancePrefab, cachedTransform.parent);
                        m_Lance.name = cachedTransform.name + "_SuperLance";
                        m_Lance.Initialize(this, m_CurrentLanceSettings.RotateLance, m_CurrentLanceSettings.LancePowerMoveDuration, m_CurrentLanceSettings.LancePowerMoveCooldown, m_CurrentLanceSettings.LanceRotationSpeed, m_CurrentLanceSettings.LancePowerMoveRotationSpeed);
                        break;

                        case BoostType.ExtraDonutBomb:
                        break;

                    case BoostType.FuseCutter_Psycho:
                        // Read through HasDefuseKit, and reset to false at the start of every
                        // call.
                        m_HasDefuseKit = true;
                        break;

                    case BoostType.Undefined:
                        break;
                }


                //Apply
                if (boost != BoostType.Undefined)
                {
                    GameObject attachObj = GameObject.Instantiate(BoostItemFactory.Instance.GetBoostPrefab(boost), transform);
                    AttachBoost(attachObj.GetComponent<BoostItem>(), true);
                }
            }

            //Clear
            PlayerData.ClearBoosts();
        }

        public void HitByLanceTip(int otherPlayerID, Vector3 lanceTipPosition, int donutsToRemove)
        {
            // Stamped here so that if this player's own collision callback reaches HitOtherPlayer
            // within 0.1 seconds, it returns early.
            m_LastCollisionWithOtherPlayerTimeStamp = Time.time;

            //Move in opposite direction from where we were hit
            Vector3 dir = (transform.position - lanceTipPosition).normalized;

            PsychoPlayer otherPlayer = PsychoSceneContext.PlayerManager.GetPlayerFromIndex(otherPlayerID) as PsychoPlayer;

            //Update other player stats
            AddToEnemyStat(otherPlayer.PlayerData.Guid, 1);

            cachedRigidbody.AddForceAtPosition(dir * GetCurrentActiveLanceSettings().LanceImpactForce, transform.position, ForceMode.Impulse);

            //Add donuts that are hit off the lance to the other player
            int transferLimit = PsychoRules.Instance.AmountOfDonutsToTransfer;
            // At most AmountOfDonutsToTransfer donuts go to the other player, and the rest of
            // donutsToRemove are released below. For example, 5 to remove with a limit of 2 hands
            // over 2 and releases up to 3.
            if (donutsToRemove > 0 && transferLimit > 0)
            {
                // With TransferExplosiveDonutFirst set, an explosive donut, if held, is handed
                // over first and counts toward both limits.
                if (PsychoRules.Instance.TransferExplosiveDonutFirst)
                {
                    //Check for explosive donuts to transfer
                    PsychoDonut explosive = m_CollectedDonuts.Find(d => d.IsExplosive);

                    if (explosive != null)
                    {
                        ReleaseDonut(explosive, true);
                        explosive.CollectedByPlayer(otherPlayer, true, true);

                        donutsToRemove--;
                        transferLimit--;
                    }
                }

                // Each ReleaseDonut removes the last donut, so the next pass takes the new last
                // one. The loop ends when either limit is reached or the list is empty.
                while (donutsToRemove > 0 && transferLimit > 0 && m_CollectedDonuts.Count > 0)
                {
                    if (m_CollectedDonuts.Count > 0)
                    {
                        PsychoDonut donut = m_CollectedDonuts[m_CollectedDonuts.Count - 1];
                        ReleaseDonut(donut, true);
                        donut.CollectedByPlayer(otherPlayer, true, false);

                        donutsToRemove--;
                        transferLimit--;
                    }
                }
            }

            //Remove the remainder that haven't been transfered
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID);

            // Remaining donuts are picked at random rather than from the end of the list.
            while (donutsToRemove > 0 && m_CollectedDonuts.Count > 0)
            {
                PsychoDonut donut = m_CollectedDonuts[UnityEngine.Random.Range(0, m_CollectedDonuts.Count)];

                ReleaseDonut(donut, true);

                donutsToRemove--;
            }

            // ReleaseDonut already sets this for each donut it releases; this line covers the case
            // where none was released.
            ClientState.ExplosiveDonutCount = GetExplosiveDonutCount();
            AudioHelper.PlayAudio(AudioList.Sounds.PSYCHO_PLAYER_HIT);
        }

        public void AddToCollectedDonuts(PsychoDonut donut)
        {
            // The donut goes to the end of the list, which puts it in the slot furthest from the
            // collection root.
            m_CollectedDonuts.Add(donut);

            ClientState.ExplosiveDonutCount = GetExplosiveDonutCount();

            SetDonutPositionsOnLance();
        }

        private void SetDonutPositionsOnLance()
        {
            for (int i = 0; i < m_CollectedDonuts.Count; i++)
            {
                // Each donut is re-parented to the current lance's collection root and given a
                // fixed local pose. For example, index 2 with a spacing of (0, 0, 0.3) sits at (0,
                // 0, 0.6).
                m_CollectedDonuts[i].cachedTransform.SetParent(m_Lance.CollectionRoot);

                m_CollectedDonuts[i].cachedTransform.localRotation = Quaternion.identity;
                m_CollectedDonuts[i].cachedTransform.localPosition = GetCurrentActiveLanceSettings().DonutSpacingOnLance * i;
            }
        }

        public int GetExplosiveDonutCount()
        {
            return m_CollectedDonuts.Count(d => d.IsExplosive);
        }

        public void ReleaseAllDonuts(bool keepDonutsInBounds = true)
        {
            m_NumExplosiveDonutsBeforeLoss = GetExplosiveDonutCount();

            // The loop walks backwards because ReleaseDonut removes each donut from the list as it
            // goes.
            for (int i = m_CollectedDonuts.Count - 1; i >= 0; i--)
            {
                ReleaseDonut(m_CollectedDonuts[i], keepDonutsInBounds);
            }

            m_CollectedDonuts.Clear();

            CheckIfLostExplosiveDonut();

        }

        public void ReleaseDonuts(int donutsToRemove)
        {
            m_NumExplosiveDonutsBeforeLoss = GetExplosiveDonutCount();

            // A request that covers every donut falls through to ReleaseAllDonuts. Otherwise
            // donuts are released from the end: with 5 donuts and 2 requested, indices 4 and 3 go.
            if (m_CollectedDonuts.Count <= donutsToRemove)
            {
                ReleaseAllDonuts();
            }
            else
            {
                int removed = 0;
                for (int i = m_CollectedDonuts.Count - 1; i >= 0; i--)
                {
                    ReleaseDonut(m_CollectedDonuts[i], true);

                    removed++;

                    if (removed >= donutsToRemove)
                    {
                        break;
                    }
                }
            }

            CheckIfLostExplosiveDonut();
        }

        private void ReleaseDonut(PsychoDonut donut, bool keepInBounds)
        {
            m_NumExplosiveDonutsBeforeLoss = GetExplosiveDonutCount();

            //Eject donut from player and add it to list of donuts to score again
            if (m_CollectedDonuts.Contains(donut))
            {
                // The donut is moved out from under the lance to the scene context transform
                // before Release runs.
                donut.cachedTransform.SetParent(PsychoSceneContext.cachedTransform);

                donut.Release(keepInBounds);

                m_CollectedDonuts.Remove(donut);

                ClientState.ExplosiveDonutCount = GetExplosiveDonutCount();

                // The remaining donuts close the gap, so the slots stay contiguous.
                SetDonutPositionsOnLance();

                CheckIfLostExplosiveDonut();
            }
        }

        public bool HasDonut(PsychoDonut donut)
        {
            if (m_CollectedDonuts == null || m_CollectedDonuts.Count == 0)
            {
                return false;
            }

            return m_CollectedDonuts.Contains(donut);
        }

        public bool HasValuableDonut()
        {
            return m_CollectedDonuts.Find(d => d.IsValuable) != null;
        }

        public void Kill()
        {
            Died();

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXPLODEDELIMINATION, AvatarInfo.AvatarID);

            //Make ragdoll
            for (int i = 0; i < cachedColliders.Length; i++)
            {
                // Every collider under the player, including inactive ones, is switched off along
                // with the lance's colliders, so the body stops colliding.
                if (cachedColliders[i] != null)
                    cachedColliders[i].enabled = false;
            }

            m_Lance.SetCollidersEnabled(false);

            // A non-kinematic body with no constraints lets physics move and spin it freely.
            cachedRigidbody.isKinematic = false;
            cachedRigidbody.constraints = RigidbodyConstraints.None;

            Vector3 forceOrigin = Camera.main.transform.position;
            // The velocity points from the player to the main camera and grows with the distance.
            // For example, 10 units away with a multiplier of 2 gives 20 units per second toward
            // the camera.
            cachedRigidbody.velocity = (forceOrigin - cachedTransform.position) * PsychoRules.Instance.DeathForceMultiplier;
        }

        protected override void Update()
        {
            base.Update();

            UpdateRunAnimation();

            // Because these copy the lance's forward every frame, the lance sets the player's
            // facing.
            m_UnicycleRootTransform.forward = m_Lance.cachedTransform.forward;
            m_VisualParent.forward = m_Lance.cachedTransform.forward;
            m_LanceCollider.forward = m_Lance.cachedTransform.forward;

            // Resent once per second, in addition to the updates made on each donut change.
            if (Time.time - m_LastDonutCountUpdateTimeStamp > 1f)
            {
                m_LastDonutCountUpdateTimeStamp = Time.time;
                //Just in case
                if (ClientState != null)
                {
                    ClientState.ExplosiveDonutCount = GetExplosiveDonutCount();
                }
            }

            // Laying out the donuts every frame keeps them on the current lance after it is
            // replaced.
            SetDonutPositionsOnLance();
        }

        private void UpdateRunAnimation()
        {
            float fwSpeed = 10f;
            float sideSpeed = 5f;
            float fwAnimParam = 0;
            float sideAnimParam = 0;

            Vector3 velocity = cachedRigidbody.velocity;

            // Speeds along the facing and side axes are divided by 10 and 5 and clamped to -1..1.
            // A forward velocity of 5 gives 0.5: normalised 0.75, ForwardSpeed 0.5, reverse 0. A
            // backward velocity of 15 clamps to -1: normalised 0, ForwardSpeed 0, reverse 1.
            fwAnimParam = Mathf.Clamp(Vector3.Dot(velocity, transform.forward) / fwSpeed, -1f, 1f);
            sideAnimParam = Mathf.Clamp(Vector3.Dot(velocity, transform.right) / sideSpeed, -1f, 1f);

            SetAnimationParameter("ForwardNormalisedSpeed", (fwAnimParam + 1) / 2);
            SetAnimationParameter("ForwardSpeed", Mathf.Clamp01(fwAnimParam));
            SetAnimationParameter("ForwardReverseSpeed", Mathf.Abs(Mathf.Clamp(fwAnimParam, -1, 0)));

            SetAnimationParameter("SideNormalisedSpeed", (sideAnimParam + 1) / 2);
            SetAnimationParameter("SideSpeed", Mathf.Clamp01(sideAnimParam));
            SetAnimationParameter("SideReverseSpeed", Mathf.Abs(Mathf.Clamp(sideAnimParam, -1, 0)));
        }

        public override void Reset()
        {
            base.Reset();

            // Donuts are released here without bounds keeping.
            ReleaseAllDonuts(false);

            // Entering idle disables movement and empties the client UI.
            ChangeState(m_IdleState);

            //Re-enable bounds keeping
            KNEvents.Instance.Raise(new PsychoBoundsManager.KeepObjectInBounds() { objTransform = transform });

            //Reset
            for (int i = 0; i < cachedColliders.Length; i++)
            {
                // Undoes the ragdoll setup from Kill: the colliders, the lance colliders and the
                // constraints all come back.
                if (cachedColliders[i] != null)
                    cachedColliders[i].enabled = true;
            }

            m_Lance.SetCollidersEnabled(true);

            cachedRigidbody.constraints = m_DefaultConstraints;
            // A fresh list clears the boosters recorded during the previous round.
            m_InsideSpeedBoosters = new List<PsychoSpeedBooster>();

            ClientState.UIState = UIClientStates.EMPTY;
        }

        public void HitOtherPlayer(PsychoPlayer player, ContactPoint contactPoint, float impactMagnitude, bool hitLance)
        {
            //This check isn't necessary since when you die, your movement gets disabled, so we can't hit other players, but I'm leaving it in
            if (CurrentState != m_FreeMovingState)
            {
                return;
            }

            //Add small check interval (100ms) since collisions are detected twice (both players)
            if (Time.time - m_LastCollisionWithOtherPlayerTimeStamp < 0.1f)
            {
                return;
            }

            m_LastCollisionWithOtherPlayerTimeStamp = Time.time;

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PLAYERCOLLISION, AvatarInfo.AvatarID);

            // The impact magnitude is run through the rules' curve and truncated, so a curve value
            // of 2.7 means 2 donuts.
            int donutsToRemove = (int)PsychoRules.Instance.CollisionMagnitudeToDonutLossCurve.Evaluate(impactMagnitude);

            bool releaseExplosiveDonut = false;
            int donutsTransfered = donutsToRemove;

            // When hitLance is set, nothing is transferred and the camera only shakes a little.
            // Otherwise this player's explosive donut is released, and with
            // ImpactReleasesAllDonuts the other player is asked to give up all its donuts while
            // this player is knocked back.
            if (hitLance)
            {
                donutsTransfered = 0;
                ApplyWeakImpactEffect(impactMagnitude);
            }
            else
            {
                //The player hit you
                releaseExplosiveDonut = true;

                if (PsychoRules.Instance.ImpactReleasesAllDonuts)
                {
                    // NumDonuts is read from the other player, because HitByLanceTip removes that
                    // player's donuts.
                    donutsTransfered = player.NumDonuts;
                    ApplyStrongImpactEffect( contactPoint.normal * GetCurrentActiveLanceSettings().KnockbackForce, contactPoint.point);
                }
            }

            PsychoDonut explosive = null;

            //First release the explosive donut because in many cases we'll end up without it
            if (releaseExplosiveDonut)
            {
                explosive = m_CollectedDonuts.Find(d => d.IsExplosive);

                if (explosive != null)
                {
                    ReleaseDonut(explosive, true);
                }
            }

            //Then we select X random donuts and transfer those off the lance
            player.HitByLanceTip(PlayerID, cachedTransform.position, donutsTransfered);

            // The explosive donut is handed over only after HitByLanceTip has run, so it isn't yet
            // the hit player's when that method picks donuts to send back.
            if (releaseExplosiveDonut && explosive != null)
            {
                explosive.CollectedByPlayer(player, true, true);
            }
        }

        private void ApplyStrongImpactEffect(Vector3 force, Vector3 forceLocation)
        {
            // The impulse acts at the body's own position; forceLocation only places the particle.
            cachedRigidbody.AddForceAtPosition(force, cachedRigidbody.transform.position, ForceMode.Impulse);

            KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera() { duration = PsychoRules.Instance.PlayerImpactShakeDuration, intensity = PsychoRules.Instance.PlayerImpactShakeIntensity });

            ParticleHelper.PlayParticleSystem(PsychoRules.Instance.HitBodyParticle, forceLocation, Vector3.up, 3, false, null, false);
        }

        private void ApplyWeakImpactEffect(float impactMagnitude)
        {
            //When you hit your own lance tip the effect on your body should still happen, but less powerful in proportion to the magnitude of the impact
            KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera() { duration = PsychoRules.Instance.PlayerImpactShakeDuration, intensity = Mathf.Clamp01(impactMagnitude / GetCurrentActiveLanceSettings().PlayerCollisionMagnitudeThreshold) * 0.1f });
        }

        public void WinnerPresentation()
        {
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);

            SetAnimationTrigger("Win");
        }

        public void EnableLance(bool enable)
        {
            // Ignored until the lance exists.
            if (m_Lance != null)
                m_Lance.EnableLance = enable;
        }

        public void SetInsideSpeedBooster(PsychoSpeedBooster speedBooster, bool isInside)
        {
            if (isInside)
            {
                // Entries stay unique, so a single exit removes the booster.
                if (!m_InsideSpeedBoosters.Contains(speedBooster))
                {
                    m_InsideSpeedBoosters.Add(speedBooster);
                }
            }
            else
            {
                if (m_InsideSpeedBoosters.Contains(speedBooster))
                {
                    m_InsideSpeedBoosters.Remove(speedBooster);
                }
            }
        }

        public PsychoLanceSettings GetCurrentActiveLanceSettings()
        {
            return m_CurrentLanceSettings;
        }

        public override void EnableMovement()
        {
            //We want to be able to control spin movement when not in the game state
            base.EnableMovement();

            // The base class enables movement first; the controller is then switched off again
            // unless the player is free moving.
            if (CurrentState != EPlayerState.FREE_MOVING)
            {
                m_PlayerMovementController.SetActive(false);
            }
        }

        public override void DisableMovement()
        {
            base.DisableMovement();

            // Any power move in progress is cancelled too, as also happens on leaving free moving.
            m_Lance.CancelPowerMove();
        }

        public PsychoClientState ClientState
        {
            get
            {
                // The cast holds because CreateSyncState creates a PsychoClientState.
                return (PsychoClientState)BaseClientState;
            }
        }

        public override BaseClientState CreateSyncState()
        {
            return new PsychoClientState();
        }
    }

}
