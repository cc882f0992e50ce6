/*
 * Runs one player's server-side behaviour in the jog game mode: lives and hit immunity, sabotage
 * effects, stacking animations, and a visual model that follows the player's transform, either
 * directly or eased. Awake registers IDLE, FREE_MOVING and DEAD state handlers and subscribes to
 * obstacle-hit, round-ended and finish-line events; OnDestroy removes those listeners.
 * OnPlayerInitialized sets up the kinematic body, detaches the visual root and creates the hearts
 * UI. After that, Update moves the visuals each frame, and outside calls such as SetAnim,
 * PlayPushing, Land and DoEndPose drive animator triggers. Reset restores per-round state.
 */
#region

using System.Collections;
using System.Linq;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.Jog;
using Frantics.PlayerComponents;
using Frantics.UIServer;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

#endregion

namespace Frantics.Jog
{
    public class JogPlayer : ServerPlayer, IJogSceneContextInjector
    {
        #region Instance fields

        /// <summary>
        /// ResetPushTriggers clears every name here before a push or bounce trigger is set, so a
        /// trigger still queued from an earlier push cannot fire after a newer one. A push or
        /// bounce trigger that is missing from this list is not cleared that way.
        /// </summary>
        private static readonly string[] m_PushTriggerNames = {
            "Push Right Fail",
            "Push Left Fail",
            "Push Right",
            "Push Left",
            "Bounce Right",
            "Bounce Left",
            "Bounce Right Fail",
            "Bounce Left Fail"
        };

        /// <summary>
        /// ResetBasicTriggers clears these, along with the push list, before the start, turnaround
        /// and end poses and on Reset. This stops a leftover trigger from overriding the pose.
        /// </summary>
        private static readonly string[] m_BasicAnimsTriggerNames = {
            "Idle",
            "Run",
            "Jump Start",
            "Jump End",
            "Dash",
            "Splat Anticipation",
            "Hitting an obstacle",
            "Reaction to other being hit LEFT",
            "Reaction to other being hit RIGHT",
            "End Pose",
            "TurnAround Ready",
            "Ninja Poses"
        };

        private Collider m_Collider;
        /// <summary>
        /// Set by the round-ended event and cleared only in Reset. OnEnterDead reads it to leave
        /// the client UI state alone once the round is over.
        /// </summary>
        private bool m_RoundEnded;  // tracks if the round's been ended

        // tracking initial state of controls and sabotage changes
        private bool m_InitialInvertState;   // initial controller state
        /// <summary>
        /// Mirrors the controller's invert flag. ApplyMoonshine flips it, and ClearSabotages and
        /// RemoveBoost set it back.
        /// </summary>
        private bool m_ControllerIsInverted;  // tracking whether the controller is inverted already

        /// <summary>
        /// Exposed only through StackOffset; nothing in this class changes it from 1.
        /// </summary>
        [HeaderAttribute("Stacking")]
        private float m_StackOffset = 1.0f;
        /// <summary>
        /// Set once in OnPlayerInitialized as the height of the avatar's top marker above this
        /// player's origin. DoEndPose reads the bottom player's value to raise a stacked player's
        /// visuals.
        /// </summary>
        private float m_TopPoint;  // height of top of player

        /// <summary>
        /// Written only in SetAnim and Reset. It is also sent to the animator as the integer
        /// "StackState" parameter, so the enum order (Unstacked 0, OnPlayer 1, OnBottom 2) matters.
        /// </summary>
        private StackState m_StackState; // player's current stacking state

        // visuals
        [SerializeField]
        [Header("Visual")]
        bool b_DelayVisuals;

        /// <summary>
        /// Scales both the animator speed and the visual easing rate. OnPlayerInitialized and Reset
        /// put it back to 1.
        /// </summary>
        float m_AnimationSpeed = 1f;
        /// <summary>
        /// Eased visual position carried from frame to frame by UpdateVisuals. It is reset to the
        /// player's position on initialization and on Reset, so the visuals do not glide in from an
        /// old spot.
        /// </summary>
        private Vector3 m_CurrentVisualPos = Vector3.zero;
        /// <summary>
        /// Added to the easing target in UpdateVisuals. Only DoEndPose sets it to a nonzero value,
        /// and Reset clears it.
        /// </summary>
        private Vector3 m_VisualOffset = Vector3.zero;
        /// <summary>
        /// False while dead so the hidden visuals stop following. Entering IDLE and Reset set it
        /// true again.
        /// </summary>
        private bool b_UpdateVisuals = true;
        /// <summary>
        /// Splat object made when a hit ends the last life and a splat prefab was given. It is
        /// destroyed on the next such hit, on Reset and in OnDestroy.
        /// </summary>
        private GameObject m_SplatVisuals;
        /// <summary>
        /// Once DoEndPose sets this, push, bounce, hit, run and stack animations are skipped, and
        /// entering IDLE skips the start pose, until Reset clears it.
        /// </summary>
        private bool m_IsDoingEndPose;

        /// <summary>
        /// Each effect choice is paired with a duration that is passed to ParticleHelper. Where the
        /// code checks for NONE, that effect is skipped.
        /// </summary>
        [SerializeField] ParticleList.ParticleSystems m_BumpedParticles = ParticleList.ParticleSystems.PRT_JOG_GENERICWHITEPUFF_A;
        [SerializeField] float m_BumpedParticlesDuration = 5;
        [SerializeField] ParticleList.ParticleSystems m_StartJumpParticles = ParticleList.ParticleSystems.PRT_JOG_GENERICWHITEPUFF_A;
        [SerializeField] float m_StartJumpParticlesDuration = 5;
        [SerializeField] ParticleList.ParticleSystems m_LandingParticles = ParticleList.ParticleSystems.PRT_JOG_GENERICWHITEPUFF_A;
        [SerializeField] float m_LandingParticlesDuration = 5;
        [SerializeField] ParticleList.ParticleSystems m_SwipeDownParticles = ParticleList.ParticleSystems.PRT_JOG_GENERICWHITEPUFF_A;
        [SerializeField] float m_SwipeDownParticlesDuration = 5;
        [SerializeField] ParticleList.ParticleSystems m_DeathParticles = ParticleList.ParticleSystems.PRT_JOG_GENERICWHITEPUFF_A;
        [SerializeField] float m_DeathParticlesDuration = 5;

        /// <summary>
        /// Prefab copied onto the server UI canvas by InitializeLives. The copy lives in m_Hearts
        /// and is destroyed in OnDestroy, because it is not a child of this object.
        /// </summary>
        [SerializeField]
        [Header("Lives")]
        private UIServerPlayerHearts m_HeartsPrefab;

        private UIServerPlayerHearts m_Hearts;
        /// <summary>
        /// Set through EnableInvicibility. While true, LoseLife still plays the hit sound and
        /// particles and starts immunity, but takes no life.
        /// </summary>
        private bool m_PlayerIsInvincible;
        /// <summary>
        /// Kept so that UpdateLifeVisuals can re-apply it to the avatar widget whenever the lives
        /// display is refreshed.
        /// </summary>
        private bool m_ShowLivesOnAvatarWidget;
        /// <summary>
        /// Whether the floating hearts are shown. ShowLivesCR turns it off after the requested
        /// time.
        /// </summary>
        private bool m_ShowLives;
        /// <summary>
        /// Handle of the running hide timer, so that a new ShowLives call can stop it before
        /// starting another.
        /// </summary>
        private Coroutine m_ShowLivesCR;
        [SerializeField] ParticleList.ParticleSystems m_LifeLossParticleSystem = ParticleList.ParticleSystems.PRT_JOG_COLLISIONEFFECT;
        [SerializeField] ParticleList.ParticleSystems m_PushParticleSystem = ParticleList.ParticleSystems.PRT_IMP_STARS;
        /// <summary>
        /// Destroyed and emptied by ClearSpawnedObjects during Reset.
        /// </summary>
        private System.Collections.Generic.List<GameObject> m_SpawnedObjectsToRemoveOnReset = new System.Collections.Generic.List<GameObject>();
        /// <summary>
        /// Rockets added by AddBottleRocket. IsOnARocket checks them for the Flying state, and
        /// SetAnim skips take-off particles while the list is not empty.
        /// </summary>
        private System.Collections.Generic.List<JogBottleRocket> m_BottleRockets = new System.Collections.Generic.List<JogBottleRocket>();
        /// <summary>
        /// Airborne flag from the last SetAnim call that changed state. SetAnim compares it with
        /// the new value to detect a take-off.
        /// </summary>
        private bool m_IsInTheAir;
        /// <summary>
        /// True during the window after a hit. LoseLife then keeps the life count unchanged.
        /// </summary>
        private bool m_ImmuneAfterHit;
        /// <summary>
        /// Handle of BeImmuneForAWhile, so Reset can stop the immunity and the blinking early.
        /// </summary>
        private Coroutine m_TemporarilyImmune;
        /// <summary>
        /// Index of the player underneath in a stack, or -1 for none. SetAnim updates it; DoEndPose
        /// and the OnPlayer stack branch read it.
        /// </summary>
        private int m_BottomPlayerId = -1;
        /// <summary>
        /// Set when the Frozen sabotage is applied and cleared when the Frozen boost is removed.
        /// Exposed as BlockedInput.
        /// </summary>
        private bool m_BlockingInput;
        /// <summary>
        /// Cleared whenever the bottom player index changes and on Reset.
        /// </summary>
        private Transform m_BottomPlayerTransform; 
        /// <summary>
        /// Set by DashDown and cleared at the end of each SetAnim call that is not ignored, so it
        /// marks only a dash since the last stack update. The OnPlayer branch uses it to add the
        /// stomp sound.
        /// </summary>
        private bool m_Dashed;
        /// <summary>
        /// Applied in OnPlayerInitialized; it keeps the zero value the constructor gives it.
        /// </summary>
        private Vector2 m_AvatarWidgetOffset;

        #endregion

        public JogPlayer()
        {
            m_AvatarWidgetOffset = Vector2.zero;
        }

        #region Properties

        /// <summary>
        /// Casts the base client state to JogClientState, and the cast throws if the state is
        /// another type. CreateSyncState below returns a JogClientState.
        /// </summary>
        public new JogClientState ClientState
        { get { return (JogClientState)BaseClientState; } }

        /// <summary>
        /// Used by ApplySabotage, DoEndPose, InitializeLives, OnEnterDead and LoseLife, so it must
        /// be assigned before any of them runs.
        /// </summary>
        public JogSceneContext JogSceneContext { get; set; }        

        public bool ControllerIsInverted { get { return m_ControllerIsInverted; } }   // getting whether the controls are inverted

        public float StackOffset
        { get { return m_StackOffset; } }  // the stack offset height

        public float TopPoint
        { get { return m_TopPoint; } }  // height of player

        public StackState CurrentStackState
        { get { return m_StackState; } }   // player's stack state

        /// <summary>
        /// Write-only. It updates the avatar widget at once and then refreshes the hearts and the
        /// "Life" animator parameter.
        /// </summary>
        public bool ShowLivesOnAvatarWidget
        {
            set
            {
                m_ShowLivesOnAvatarWidget = value;
                AvatarWidget.ShowLives = m_ShowLivesOnAvatarWidget;
                UpdateLifeVisuals();
            }
        }  // the player's hearts

        public bool BlockedInput
        { get { return m_BlockingInput; } }  // whether player is frozen

        public bool IsJumping
        { get { return m_IsInTheAir; } }  // whether player is in air

        public bool IsOnARocket  // whether player has bottle rocket
        {
            // True when at least one attached rocket is in the Flying state; false when there are
            // no rockets.
            get { return m_BottleRockets.Where(c => c.IsCurrentState(Frantics.Jog.JogBottleRocket.BottleRocketState.Flying)).Count() > 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the base Awake first. It then reads the controller's invert setting before any
        /// sabotage can change it, builds the three FSM states and subscribes to events. OnDestroy
        /// unsubscribes from the same three.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // allows the prefab to customize the initial state
            m_InitialInvertState = m_PlayerMovementController.InvertControls; // setting initial invert state
            m_ControllerIsInverted = m_InitialInvertState;      // getting whether controls are already inverted

            // Create State Machine states
            CreateState(EPlayerState.IDLE, null, OnIdleEnter, null);
            CreateState(EPlayerState.FREE_MOVING, null, OnFreeMovingEnter, null);
            // Only DEAD has an exit callback, which turns camera tracking back on after
            // OnEnterDead turned it off.
            CreateState(EPlayerState.DEAD, null, OnEnterDead, OnExitDead);
            m_Collider = GetComponent<Collider>();
            this.Inject(gameObject);

            // These events reach every player. OnHitAnObstacle filters by player id, while the
            // round-ended and finish handlers act on every player.
            KNEvents.Instance.AddListener<HitAnObstacle>(OnHitAnObstacle);
            KNEvents.Instance.AddListener<JogGameState.RoundEndedEvent>(OnRoundEnded);
            KNEvents.Instance.AddListener<JogFinishLine.FinishReached>(OnFinishReached);
        }

        /// <summary>
        /// Removes the same three listeners so a destroyed player receives no more events. It also
        /// destroys the hearts UI and the splat, which are not children of this object and would
        /// otherwise stay behind.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<HitAnObstacle>(OnHitAnObstacle);
            KNEvents.Instance.RemoveListener<JogGameState.RoundEndedEvent>(OnRoundEnded);
            KNEvents.Instance.RemoveListener<JogFinishLine.FinishReached>(OnFinishReached);
            if (m_SplatVisuals != null)
            {
                Destroy(m_SplatVisuals);
                m_SplatVisuals = null;
            }

            if (m_Hearts != null)
            {
                Destroy(m_Hearts.cachedGameObject);
                m_Hearts = null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// Turning invincibility on hides the hearts. Turning it off shows them for the rules'
        /// LivesDisplayTime, after which ShowLivesCR hides them again.
        /// </summary>
        public void EnableInvicibility(bool enable)
        {
            m_PlayerIsInvincible = enable;
            ShowLives(!enable, JogRules.Instance.LivesDisplayTime);
            UpdateLifeVisuals();
        }

        /// <summary>
        /// Writes the count, resets the widget's hearts, then pushes the new count to the animator
        /// and the floating hearts.
        /// </summary>
        public void SetLives(int lives)
        {
            PlayerData.NumberOfLives = lives;
            AvatarWidget.ResetHearts();
            UpdateLifeVisuals();
        }

        /// <summary>
        /// The same value scales the visual easing in UpdateVisuals, so slowing the animation also
        /// slows how fast the visuals catch up.
        /// </summary>
        public void SetAnimationSpeed(float speed) 
        {
            m_AnimationSpeed = speed;
            AvatarView.Animator.speed = m_AnimationSpeed;
        }

        public void ResetAnimationSpeed() 
        {
            m_AnimationSpeed = 1.0f;
            AvatarView.Animator.speed = m_AnimationSpeed;
        }

        public int GetLives()
        {
            return PlayerData.NumberOfLives;
        }

        /// <summary>
        /// Clears both trigger lists first, so no queued run, push or hit trigger can replace the
        /// pose.
        /// </summary>
        public void DoStartPose()
        {
            ResetPushTriggers();
            ResetBasicTriggers();
            SetAnimationTrigger("Ninja Poses");
        }

        public void DoTurnAround() 
        {
            ResetPushTriggers();
            ResetBasicTriggers();
            SetAnimationTrigger("TurnAround Ready");
        }

        /// <summary>
        /// If a bottom player is recorded, the visuals are raised by that player's TopPoint minus 1
        /// on top of EndDefaultOffset. For example, TopPoint 1.8 and EndDefaultOffset 0.5 give a y
        /// offset of 1.3, which UpdateVisuals eases toward. The end-pose flag is set before
        /// anything else, so later push, hit and stack calls are ignored. Rockets are cleared, the
        /// grid manager is asked to move the player by -10, and the StackState parameter is set
        /// before the End Pose trigger.
        /// </summary>
        public void DoEndPose()
        {
            // idea to get bottom player
            if (m_BottomPlayerId != -1)
            {
                JogPlayer bottomPlayer = (JogPlayer)SceneContext.PlayerManager.GetPlayerFromIndex(m_BottomPlayerId);
                float bottomPlayerOffset = bottomPlayer.TopPoint - 1;
                m_VisualOffset = new Vector3(0.0f, JogRules.Instance.EndDefaultOffset + bottomPlayerOffset, 0.0f);
            }
            m_IsDoingEndPose = true;
            ClearBottleRockets();
            this.JogSceneContext.GridManager.MovePlayerVertical(PlayerID, -10, true);
            ResetPushTriggers();
            ResetBasicTriggers();
            SetAnimationParameter("StackState", (int)CurrentStackState);
            SetAnimationTrigger("End Pose");
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);   // play avatar celebration audio
        }

        /// <summary>
        /// Destroys each tracked object, then empties the list so the next Reset does not try to
        /// destroy them again.
        /// </summary>
        private void ClearSpawnedObjects()
        {
            for (int i = 0; i < m_SpawnedObjectsToRemoveOnReset.Count; i++)
            {
                Destroy(m_SpawnedObjectsToRemoveOnReset[i]);
            }

            m_SpawnedObjectsToRemoveOnReset.Clear();
        }

        /// <summary>
        /// Only colliders tagged "Objective" matter. OnTriggerExit and OnFreeMovingEnter set the
        /// flag back to false.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Objective")    // changes color
            {
                OnObjective = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag == "Objective")
            {
                OnObjective = false;
            }
        }

        // The player's sabotages
        public override void ApplySabotage(BoostType boostType)
        {
            RemoveBoostsOfType(boostType);

            if (((JogGameState)this.JogSceneContext.GameState).CurrentRoundResult != JogGameState.RoundResultStates.NONE)
            {
                return;
            }

            switch (boostType)
            {
                case BoostType.Frozen:  // doesn't allow to jump if slowed or snowball
                    ApplyFrozen();
                    break;
                case BoostType.Moonshine:
                    // resetting moonshine since new moonshine will be applied through super.ApplySabotage (since BoostType is LobbyBottle)
                    m_PlayerMovementController.InvertControls = m_InitialInvertState; // setting invert state to initial values
                    ApplyMoonshine(); // switching controls
                    break;
                case BoostType.BottleRocket:
                    ApplyBottleRocket();
                    break;
                default:
                    // Only logs. base.ApplySabotage below still runs for an unhandled type.
                    D.GameError("No sabotage set up for " + boostType);
                    break;
            }

            base.ApplySabotage(boostType);

            if (boostType == BoostType.BottleRocket)
            {
                var boost = cachedGameObject.GetComponentInChildren<BottleRocketBoostItem>();
                if (boost != null)
                {
                    boost.HideVisuals();
                }
            }

        }

        // Remove sabotages
        public override void RemoveBoost(BoostItem boost, bool destroyAfterRemoval = false)
        {
            base.RemoveBoost(boost, destroyAfterRemoval);

            switch (boost.ItemType)
            {
                case BoostType.Frozen:
                    RemoveFrozen();
                    break;
                case BoostType.Moonshine:
                    m_PlayerMovementController.InvertControls = false; // for testing
                    m_ControllerIsInverted = false;
                    break;
            }
        }

        // Frozen sabotage inputs
        [ContextMenu("ApplyFrozenSabotage")]
        private void ApplyFrozenSabotage()
        {
            ApplySabotage(BoostType.Frozen);
        }

        private void ApplyFrozen()
        {
            m_BlockingInput = true;
        }

        private void RemoveFrozen()
        {
            m_BlockingInput = false;
        }

        // Moonshine sabotage inputs
        [ContextMenu("ApplyMoonshineBottleSabotage")]
        private void ApplyMoonshineBottleSabotage()
        {
            ApplySabotage(BoostType.Moonshine);
        }

        private void ApplyMoonshine()
        {
            // switching the inputs
            m_PlayerMovementController.ToggleInvert();
            m_ControllerIsInverted = !m_ControllerIsInverted;
        }

        // Bottle Rocket sabotage input
        [ContextMenu("ApplyBottleRocket")]
        private void ApplyBottleRocketSabotage()
        {
            ApplySabotage(BoostType.BottleRocket);
        }

        private void ApplyBottleRocket()
        {
            AddBottleRocket();
        }

        // attach to player's back
        private void AddBottleRocket()
        {
            var br = Instantiate<JogBottleRocket>(((JogServerSpecificAssets)SceneContext.ServerSpecificAssets).BottleRocketPrefab, VisualsRoot); // creating rocket as player's child
            br.AttachPlayer(this);          // attaching rocket's logic to this player
            br.Ignite();                    // starting rocket boost
            m_BottleRockets.Add(br);        // tracking how many rockets the player has
        }

        /// <summary>
        /// Detaches before destroying and drops the rocket from the list, so IsOnARocket and the
        /// take-off particle check stop counting it.
        /// </summary>
        public void RemoveBottleRocket(JogBottleRocket bottleRocket)
        {
            bottleRocket.DetachPlayer();
            m_BottleRockets.Remove(bottleRocket);
            Destroy(bottleRocket.gameObject);
        }

        /// <summary>
        /// Always takes index 0 because RemoveBottleRocket shrinks the list. Looping on a fixed
        /// count or with foreach over the same list would skip items or throw.
        /// </summary>
        private void ClearBottleRockets()
        {
            while (m_BottleRockets.Count > 0)
            {
                var br = m_BottleRockets[0];
                RemoveBottleRocket(br);
            }
        }

        /// <summary>
        /// Called on finish, on death and on Reset. Besides the base clearing, it destroys rockets
        /// and all boosts, then puts the controller and the mirror flag back to the prefab's
        /// initial invert state.
        /// </summary>
        protected override void ClearSabotages()
        {
            base.ClearSabotages();

            ClearBottleRockets();
            RemoveAllBoosts(true);

            // removes control switches
            m_PlayerMovementController.InvertControls = m_InitialInvertState;
            m_ControllerIsInverted = m_InitialInvertState;
        }

        /// <summary>
        /// Does nothing for a dead player, then takes a life through LoseLife, which may move the
        /// player to DEAD. On the last life with a splat prefab, a new splat replaces any old one.
        /// It is placed at the visual root plus offset when asked, or when there is no obstacle,
        /// and otherwise at the obstacle plus offset. It is parented to the obstacle keeping its
        /// world position, and every renderer in it gets the player's main body material.
        /// </summary>
        private void HitAnObstacle(GameObject obstacle, GameObject splatPrefab, bool useVisualPosition, Vector3 offset)
        {
            if (CurrentState == EPlayerState.DEAD)
            {
                return;
            }

            LoseLife();

            // Prefab is always null for n00bs and will not
            // be null for pros, this is one way to check
            // that we want to change the animation based on
            // the mode.
            if (PlayerData.NumberOfLives <= 0 && splatPrefab != null)
            {
                Material m = AvatarView.GetMainBodyRenderer().sharedMaterial;
                if (m_SplatVisuals != null)
                {
                    Destroy(m_SplatVisuals);
                }

                if (useVisualPosition || obstacle == null)
                {
                    m_SplatVisuals = Instantiate(splatPrefab, VisualsRoot.position + offset, Quaternion.identity) as GameObject;
                }
                else
                {
                    m_SplatVisuals = Instantiate(splatPrefab, obstacle.transform.position + offset, Quaternion.identity) as GameObject;
                }

                if (obstacle != null)
                {
                    m_SplatVisuals.transform.SetParent(obstacle.transform, true);
                }

                Renderer[] renderers = m_SplatVisuals.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < renderers.Length; ++i)
                {
                    renderers[i].sharedMaterial = m;
                }
            }
        }

        /// <summary>
        /// Records TopPoint while the avatar is in place. The rigidbody is made kinematic with all
        /// position and rotation axes frozen, so the player moves only by setting its transform.
        /// The visual root is moved under the player's parent so it can trail behind. The hearts
        /// are created, and the life count is then set from the rules.
        /// </summary>
        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();
            m_TopPoint = AvatarView.TopPoint.position.y - transform.position.y;

            cachedRigidbody.isKinematic = true;
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;
            cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;

            m_CurrentVisualPos = cachedTransform.position;
            m_VisualParent.SetParent(cachedTransform.parent);
            m_VisualParent.gameObject.name = "VisualsPlayer" + PlayerID;

            InitializeLives();


            SetWidgetOffset(m_AvatarWidgetOffset);
            AvatarWidget.ShowLives = m_ShowLivesOnAvatarWidget;

            PlayerData.NumberOfLives = JogRules.Instance.NumLives;

            ResetAnimationSpeed();
        }

        /// <summary>
        /// Every player receives every hit event; only the one whose id matches reacts.
        /// </summary>
        private void OnHitAnObstacle(HitAnObstacle e)
        {
            if (e.PlayerId != PlayerID)
            {
                return;
            }
            HitAnObstacle(e.Obstacle, e.SplatPrefab, e.UsePlayerPosition, e.Offset);
        }

        /// <summary>
        /// Every player gets this. Sabotage icons are hidden for all, and the celebration plays
        /// only for players not in DEAD.
        /// </summary>
        private void OnRoundEnded(JogGameState.RoundEndedEvent e)
        {
            m_RoundEnded = true;
            HideAllSabotageIcons();                        
            if (CurrentState != EPlayerState.DEAD)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID, true);
            }
        }

        /// <summary>
        /// Not filtered by player, so reaching the finish clears sabotages on every player.
        /// </summary>
        private void OnFinishReached(JogFinishLine.FinishReached e)
        {
            ClearSabotages();
        }

        /// <summary>
        /// Undoes what OnEnterDead turned off: the object, the movement controller, the capsule
        /// collider and the visual root. The visuals snap to the player before following resumes,
        /// and the start pose is skipped if an end pose is running.
        /// </summary>
        private void OnIdleEnter(FSMState fromState)
        {
            gameObject.SetActive(true);
            m_PlayerMovementController.SetActive(true);
            gameObject.GetComponent<CapsuleCollider>().enabled = true;
            m_VisualParent.gameObject.SetActive(true);
            m_VisualParent.transform.position = transform.position;
            b_UpdateVisuals = true;
            if (!m_IsDoingEndPose)
            {
                DoStartPose();
            }
        }

        /// <summary>
        /// Zeroes local y so the run starts at the parent's base height. No Run trigger is set
        /// while an end pose is running.
        /// </summary>
        private void OnFreeMovingEnter(FSMState fromState)
        {
            Vector3 localPosition = cachedTransform.localPosition;
            localPosition.y = 0;
            cachedTransform.localPosition = localPosition;
            if (!m_IsDoingEndPose)
            {
                SetAnimationTrigger("Run");
            }
            OnObjective = false;
        }

        /// <summary>
        /// Sets the player as not alive, turns animator layer 1 weight to 0 and clears sabotages
        /// and blinking. It then hides the visuals and turns off movement and the collider, plays
        /// death particles at the last visual position and raises PlayerDied.
        /// </summary>
        private void OnEnterDead(FSMState from)
        {
            m_IsAlive = false;
            Died();
            AvatarView.Animator.SetLayerWeight(1, 0f); // forcing the player to not do other animations


            ClearSabotages();

            if (IsBlinking())
            {
                StopBlinking();
            }

            b_UpdateVisuals = false;

            m_VisualParent.gameObject.SetActive(false);
            m_PlayerMovementController.SetActive(false);
            gameObject.GetComponent<CapsuleCollider>().enabled = false;

            if (m_DeathParticles != ParticleList.ParticleSystems.NONE)
            {
                ParticleHelper.PlayParticleSystem(m_DeathParticles, m_VisualParent.transform.position, Vector3.up, m_DeathParticlesDuration, false, m_VisualParent);
            }

            KNEvents.Instance.Raise(new PlayerDied
            {
                player = this,
                guid = Guid
            });

            //only go to end game if round is not over already and submission
            //if not, go back to sabotage phase
            if (!m_RoundEnded && ((JogGameState)this.JogSceneContext.GameState).CurrentRoundResult == JogGameState.RoundResultStates.NONE)
            {
                //if no sabotage rule or no available targets to sabotage to or sabotages disabled go back to normal submission
                var normalFlow = !this.JogSceneContext.GameRules.SabotagesEnabled || ClientState.AlivePlayerGUIDs == null || ClientState.AlivePlayerGUIDs.Length == 0 || ClientState.SabotagesDisabled;
                if (normalFlow)
                {
                    ClientState.UIState = UIClient.UIClientStates.DEAD;
                }
                else
                {
                    ClientState.UIState = UIClient.UIClientStates.SABOTAGE_TIMER;
                }
                ClientState.SabotageCooldown = FranticsSettings.FlowConfig.SabotageFirstCooldown;
            }

            // The camera stops following the dead player; OnExitDead starts tracking again.
            m_CameraTrackedObject.UntrackMe();
        }

        private void OnExitDead(FSMState to)
        {
            m_CameraTrackedObject.TrackMe();
        }

        /// <summary>
        /// Plays the dash sound and a short dash effect on the visual root. It sets m_Dashed so the
        /// next SetAnim that lands this player on another can add the stomp sound.
        /// </summary>
        public void DashDown()
        {

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_DASHDOWNNINJA, AvatarInfo.AvatarID);

            ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_DIR_DASH, Vector3.zero, Vector3.up, 0.25f, false, VisualsRoot);

            m_Dashed = true;
        }

        /// <summary>
        /// Raises PlayerLanded, plays landing particles unless set to NONE, and asks the camera to
        /// shake using the rules' duration and intensity.
        /// </summary>
        public void Land()
        {
            KNEvents.Instance.Raise(new PlayerLanded { player = this });

            if (m_LandingParticles != ParticleList.ParticleSystems.NONE)
            {
                ParticleHelper.PlayParticleSystem(m_LandingParticles, m_VisualParent.transform.position, Vector3.up, m_LandingParticlesDuration, false, m_VisualParent);
            }

            KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera
            {
                duration = JogRules.Instance.LandShakeDuration,
                intensity = JogRules.Instance.LandShakeIntensity
            });
        }

        /// <summary>
        /// Runs the base update, then stops for a dead player. While on top of another player
        /// during the ROUND game state, each frame adds deltaTime to two stats, so two seconds on
        /// top adds about 2 to each. It then moves the visuals, eased or snapped.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (CurrentState == EPlayerState.DEAD)
            {
                return;
            }

            if (CurrentStackState == StackState.OnPlayer
                && SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
            {
                AddToStat(PlayerStatisticsType.GAME_SPECIFIC_FAVORITE_VALUE, Time.deltaTime);
                AddToStat(PlayerStatisticsType.GAME_SPECIFIC_SECRET_VALUE, Time.deltaTime);
            }

            if (b_UpdateVisuals)
            {
                if (b_DelayVisuals)
                {
                    UpdateVisuals();
                }
                else
                {
                    m_VisualParent.transform.position = transform.position;
                }
            }
        }

        /// <summary>
        /// Moves a fraction of the gap to the target each frame. With a gap of 1, deltaTime 0.02,
        /// speed 1 and a lerp rate of 10, the fraction is 0.2, so the visuals move 0.2. Clamp01
        /// keeps a long frame from overshooting. z is copied straight from the player, so only x
        /// and y lag.
        /// </summary>
        private void UpdateVisuals()
        {
            m_CurrentVisualPos += (transform.position + m_VisualOffset - m_CurrentVisualPos) * Mathf.Clamp01(Time.deltaTime * m_AnimationSpeed * JogRules.Instance.VisualLerpRate);
            m_CurrentVisualPos.z = transform.position.z;

            m_VisualParent.transform.position = m_CurrentVisualPos;
        }

        /// <summary>
        /// Runs the base reset, stops any immunity and blinking, and forgets the bottom player. It
        /// clears spawned objects and sabotages, snaps the visual state, unstacks, restores full
        /// lives with the hearts hidden, removes the splat and clears the end-pose flag. It then
        /// resets triggers and speed and plays the start pose.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_RoundEnded = false;
            if (m_TemporarilyImmune != null)
            {
                StopBlinking();
                StopCoroutine(m_TemporarilyImmune);
                m_TemporarilyImmune = null;
            }
            m_ImmuneAfterHit = false;

            m_BottomPlayerId = -1;
            m_BottomPlayerTransform = null;

            ClearSpawnedObjects();
            ClearSabotages();

            m_CurrentVisualPos = transform.position;
            m_VisualOffset = Vector3.zero;
            b_UpdateVisuals = true;

            m_StackState = StackState.Unstacked;
            SetAnimationParameter("StackState", (int)m_StackState);
            m_IsInTheAir = false;

            m_ShowLives = false;
            SetLives(JogRules.Instance.NumLives);

            if (m_SplatVisuals != null)
            {
                Destroy(m_SplatVisuals);
            }

            m_IsDoingEndPose = false;
            ResetPushTriggers();
            ResetBasicTriggers();
            ResetAnimationSpeed();
            DoStartPose();
        }

        /// <summary>
        /// Places the hearts copy on the server UI canvas and initializes it with VisualsRoot, a
        /// fixed (0, -100) offset and the player's UI colour. JogSceneContext must already be set.
        /// </summary>
        private void InitializeLives()
        {
            m_Hearts = Instantiate(m_HeartsPrefab, this.JogSceneContext.ServerUI.Canvas.transform) as UIServerPlayerHearts;
            m_Hearts.Initialize(VisualsRoot, new Vector2(0, -100), PlayerData.UIColor);
        }

        /// <summary>
        /// Any running hide timer is stopped first, so only the latest call decides when the hearts
        /// hide. ShowLives(false) hides them at once and starts no timer.
        /// </summary>
        public void ShowLives(bool show, float duration = 1.0f)
        {
            m_ShowLives = show;
            UpdateLifeVisuals();
            if (m_ShowLivesCR != null)
            {
                StopCoroutine(m_ShowLivesCR);
                m_ShowLivesCR = null;
            }
            if (show)
            {
                m_ShowLivesCR = StartCoroutine(ShowLivesCR(duration));
            }
        }

        /// <summary>
        /// After the wait it hides the hearts and clears its own handle, so ShowLives knows there
        /// is no timer to stop.
        /// </summary>
        private IEnumerator ShowLivesCR(float duration)
        {
            yield return new WaitForSeconds(duration);
            m_ShowLives = false;
            UpdateLifeVisuals();
            m_ShowLivesCR = null;
        }

        /// <summary>
        /// Always sends the life count to the animator's "Life" parameter. The widget and hearts
        /// are updated only if they exist, which is not yet the case before OnPlayerInitialized
        /// creates the hearts.
        /// </summary>
        private void UpdateLifeVisuals()
        {
            SetAnimationParameter("Life", PlayerData.NumberOfLives);
            if (AvatarWidget != null)
            {
                AvatarWidget.ShowLives = m_ShowLivesOnAvatarWidget;
            }
            if (m_Hearts != null)
            {
                if (m_ShowLives)
                {
                    m_Hearts.ShowHearts(PlayerData.NumberOfLives);
                }
                else
                {
                    m_Hearts.HideHearts();
                }
            }
        }

        /// <summary>
        /// The hit sound and particles play even when no life is lost. During immunity, or while
        /// invincible by rule or by flag, it restarts the immunity coroutine and returns without
        /// vibrating. Otherwise one life is taken: 3 becomes 2 with immunity, the hurt sounds and
        /// the hit animation, while 1 becomes 0 and changes to DEAD. Only this path sends a vibrate
        /// message to the player's client.
        /// </summary>
        private void LoseLife()
        {
            // Nothing should happen when the player is already dead
            if (CurrentState == EPlayerState.DEAD)
            {
                return;
            }

            AudioHelper.PlayAudio(AudioList.Sounds.GEN_HIT);

            if (m_LifeLossParticleSystem != ParticleList.ParticleSystems.NONE)
            {
                ParticleHelper.PlayParticleSystem(m_LifeLossParticleSystem, VisualsRoot.position, Vector3.up);
            }

            if (m_ImmuneAfterHit || JogRules.Instance.Debug_InvinciblePlayers || m_PlayerIsInvincible)
            {
                // It should not lose a life when it is trying to recover from a collision
                m_TemporarilyImmune = StartCoroutine(BeImmuneForAWhile());
                return;
            }

            PlayerData.NumberOfLives--;
            UpdateLifeVisuals();
            if (PlayerData.NumberOfLives <= 0)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_COLLISIONELIMINATION, AvatarInfo.AvatarID);
                ChangeState(EPlayerState.DEAD);
            }
            else
            {
                m_TemporarilyImmune = StartCoroutine(BeImmuneForAWhile());
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_BREAKINGHEART); // unfold hearts

                if (!m_IsDoingEndPose)
                {
                    SetAnimationTrigger("Hitting an obstacle");
                }
            }

            // vibration
            JogSceneContext.Networking.SendToClient(new VibrateMessage(), PlayerData.Guid);
        }

        /// <summary>
        /// Marks the player immune and blinks for PlayerLostLifeImmuneDuration. Hearts are shown
        /// for the same time unless the player is invincible. At the end it clears both the flag
        /// and its own handle.
        /// </summary>
        private IEnumerator BeImmuneForAWhile()
        {
            m_ImmuneAfterHit = true;
            ShowLives(!m_PlayerIsInvincible, JogRules.Instance.PlayerLostLifeImmuneDuration);
            StartBlinking(JogRules.Instance.PlayerLostLifeImmuneDuration);
            yield return new WaitForSeconds(JogRules.Instance.PlayerLostLifeImmuneDuration);
            m_ImmuneAfterHit = false;
            m_TemporarilyImmune = null;
        }

        private void ResetPushTriggers()
        {
            for (int i = 0; i < m_PushTriggerNames.Length; ++i)
            {
                ResetAnimationTrigger(m_PushTriggerNames[i]);
            }
        }

        private void ResetBasicTriggers()
        {
            for (int i = 0; i < m_BasicAnimsTriggerNames.Length; ++i)
            {
                ResetAnimationTrigger(m_BasicAnimsTriggerNames[i]);
            }
        }

        /// <summary>
        /// A positive offset means right; zero or negative means left. A failed push plays the try
        /// sound. A successful one plays the push particles at the matching hand bone, unless they
        /// are set to NONE. The call is ignored during the end pose.
        /// </summary>
        public void PlayPushing(int offset, bool success)
        {
            if (m_IsDoingEndPose)
            {
                return;
            }

            ResetPushTriggers();
            bool pushingRight = offset > 0;

            if (pushingRight)
            {
                SetAnimationTrigger(success ? "Push Right" : "Push Right Fail");
            }
            else
            {
                SetAnimationTrigger(success ? "Push Left" : "Push Left Fail");
            }
                       
            if (!success)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_PUSH_TRY);
            }
            else if (m_PushParticleSystem != ParticleList.ParticleSystems.NONE)
            {
                Transform boneTransform = AvatarView.GetBoneTransform(pushingRight ? Frantics.Avatars.AvatarSkeletonInfo.SkeletonBones.HAND_R : Frantics.Avatars.AvatarSkeletonInfo.SkeletonBones.HAND_L  );
                ParticleHelper.PlayParticleSystem(m_PushParticleSystem, Vector3.zero, Vector3.up, -1f, false, boneTransform);
            }
        }

        /// <summary>
        /// Same direction rule as PlayPushing: zero or negative offsets bounce left. It plays the
        /// bump and collision sounds and the bumped particles at the visual root.
        /// </summary>
        public void PlayPushed(int offset)
        {
            if (m_IsDoingEndPose)
            {
                return;
            }

            ResetPushTriggers();

            if (offset > 0)
            {
                SetAnimationTrigger("Bounce Right");
            }
            else
            {
                SetAnimationTrigger("Bounce Left");
            }
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_HIT); // player bump
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PLAYERCOLLISION, AvatarInfo.AvatarID, true); // play collision audio

            if (m_BumpedParticles != ParticleList.ParticleSystems.NONE)
            {
                ParticleHelper.PlayParticleSystem(m_BumpedParticles, m_VisualParent.transform.position, Vector3.up, m_BumpedParticlesDuration, false, m_VisualParent);
            }
        }

        // for stacking, setting stack animation
        public void SetAnim(bool stacked, bool stackedBottom, bool inTheAir, int bottomPlayerId)
        {
            // ignore when idle or dead
            if (CurrentState == EPlayerState.IDLE || CurrentState == EPlayerState.DEAD) 
            {
                return;
            }
            
            if (m_BottomPlayerId != bottomPlayerId) // the bottom id speciifed by playermovement changed
            {
                m_BottomPlayerId = bottomPlayerId;
                m_BottomPlayerTransform = null;
            }

            StackState stackState = StackState.Unstacked;
            if(stacked) // if the player is somewhat stacked
            {
                stackState = stackedBottom ? StackState.OnBottom : StackState.OnPlayer;
            }

            // if recieved state is not the player's current state:
            if (m_StackState != stackState || m_IsInTheAir != inTheAir)
            {
                switch (stackState)
                {
                    case StackState.OnBottom: // updating animation when player is on bottom of stack
                        D.GameLog("Setting stacked on bottom for " + AvatarInfo.name);
                        if (!m_IsDoingEndPose)
                        {
                            ResetAnimationTrigger("Run");
                            SetAnimationParameter("StackState", (int)stackState);

                            if (inTheAir)
                            {
                                SetAnimationTrigger("Jump Start");
                            }
                            else
                            {
                                SetAnimationTrigger("Run");
                            }
                        }
                        break;
                    
                    case StackState.OnPlayer: // updating animation when the player is on top of a stack
                        D.GameLog("Setting stacked on player for " + AvatarInfo.name);
                        if (!m_IsDoingEndPose)
                        {
                            ResetAnimationTrigger("Run");
                            SetAnimationParameter("StackState", (int)stackState);
                            SetAnimationTrigger("Run");

                            // Looks up the bottom player by the stored index, so in the OnPlayer
                            // state that index must refer to a real JogPlayer. The lifting sound
                            // uses the bottom player's avatar.
                            int bottomPlayerAvatar = SceneContext.PlayerManager.GetPlayerGameObjectFromIndex(m_BottomPlayerId).GetComponent<JogPlayer>().AvatarInfo.AvatarID;
                            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HEAVYLIFT, bottomPlayerAvatar, false);   // play avatar straining to lift audio

                            if (m_Dashed)
                            {
                                AudioHelper.PlayAudio(AudioList.Sounds.JOG_STOMPDOWN); // play this sound when being stacked on
                            }
                        }
                        break;
                    
                    case StackState.Unstacked: // updating animation when the player is no longer stacked
                        D.GameLog("Setting unstacked for " + AvatarInfo.name);
                        if (!m_IsDoingEndPose)
                        {
                            ResetAnimationTrigger("Run");
                            SetAnimationParameter("StackState", (int)StackState.Unstacked);

                            if (inTheAir)
                            {
                                SetAnimationTrigger("Jump Start");
                                AudioHelper.PlayAudio(AudioList.Sounds.JOG_JUMP); // unstacking
                            }
                            else
                            {
                                SetAnimationTrigger("Run");
                            }
                        }
                        break;
                }

                // play dash particles if player is leaving the ground (not considering moving stack)
                if (m_IsInTheAir == false && inTheAir == true && m_BottleRockets.Count <= 0 && m_StartJumpParticles != ParticleList.ParticleSystems.NONE)
                {
                    ParticleHelper.PlayParticleSystem(m_StartJumpParticles, m_VisualParent.transform.position, Vector3.up, m_StartJumpParticlesDuration, false, m_VisualParent);
                }

                // Saved after the switch, so every branch above compares against the old values.
                m_StackState = stackState;
                m_IsInTheAir = inTheAir;
            }

            // Cleared on every call that gets past the IDLE/DEAD check, even when the state did
            // not change.
            m_Dashed = false; // player is not dashing
        }

        /// <summary>
        /// Supplies the JogClientState that the ClientState property casts to.
        /// </summary>
        public override UIClient.BaseClientState CreateSyncState()
        {
            return new JogClientState();
        }

        /// <summary>
        /// The events are raised through KNEvents; PlayerLanded is raised by Land and PlayerDied by
        /// OnEnterDead.
        /// </summary>
        public class PlayerLanded : KNBaseEvent
        {
            public JogPlayer player;
        }

        public class TrampolineTriggered : KNBaseEvent
        {
            public JogPlayer player;
        }

        public class PlayerBreakStack : KNBaseEvent
        {
            public JogPlayer player;
            public int heightIncrease;
        }

        public class PlayerDied : KNBaseEvent
        {
            public string guid;
            public JogPlayer player;
        }

        /// <summary>
        /// The explicit values are the state keys passed to CreateState and ChangeState.
        /// </summary>
        public enum EPlayerState
        {
            IDLE = 3,  // player is waiting for input
            FREE_MOVING = 4,  // the player is moving by himself
            DEAD = 5  // game ended
        }

        /// <summary>
        /// Cast to int for the animator's "StackState" parameter, so reordering these changes the
        /// values the animator receives.
        /// </summary>
        public enum StackState
        {
            Unstacked, // the player is by its own
            OnPlayer, // the player is on top of another one
            OnBottom // the player is on bottom place
        }

        #endregion
    }
}
