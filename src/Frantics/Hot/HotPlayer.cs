/*
 * Runs one player's vehicle in a race mode through a state machine that Awake builds: idle,
 * assembling parts, start line, race and finish, each with its own enter, exit, update or
 * fixed-update handlers. ApplyAssembleParts and ReplacePartAtPosition supply part prefabs, and
 * UpdateVehicleParts turns them into live frame, engine, wheel and boost objects. That rebuild
 * also rewires the ground-hit handlers, the motor sound and the coin collider. Client button
 * events set a speeder flag through EnableMotor, and the fixed-update handlers pass that flag to
 * the frame's engine each physics step. While racing, a timer measures how long the vehicle has
 * been stuck or below ground and then triggers a respawn that freezes, blinks and relaunches it.
 */
using Frantics.Avatars;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Hot
{
    public class HotPlayer : ServerPlayer, IHotSceneContextInjector
    {
        /// <summary>
        /// Keys passed to CreateState in Awake and compared against CurrentState in the button
        /// handlers.
        /// </summary>
        public enum EPlayerState
        {
            IDLE = 3,
            ASSEMBLE = 4,
            START_LINE = 5,
            RACE = 6,
            RACE_FINISH = 7,
        }

        /// <summary>
        /// Local position given to the avatar when UpdateVehicleParts runs without seating it in
        /// the frame.
        /// </summary>
        [SerializeField] private Vector3 m_AvatarAssembleOffset = new Vector3(0f, -2.78f, 1.5f);

        /// <summary>
        /// Local offset from AvatarView, applied once when the trail is created in
        /// OnPlayerInitialized.
        /// </summary>
        [SerializeField] private Vector3 m_TrailOffsetFromAvatar = new Vector3(-2f, 0f, 0f);

        /// <summary>
        /// Local position the spring is moved to each time assembly starts.
        /// </summary>
        [SerializeField] private Vector3 m_SpringOffset = new Vector3(0f, -1f, 0f);

        /// <summary>
        /// Motor sound handle. UpdateVehicleParts releases and recreates it on every rebuild,
        /// OnDisable releases it, and each use is guarded by a null check.
        /// </summary>
        private AudioClipHandle m_MotorSoundSource;
        [SerializeField]
        private GameObject m_VehicleTrailPrefab;
        /// <summary>
        /// Trail instance created in OnPlayerInitialized. It is hidden during assembly, shown on
        /// race start and hidden while the player blinks.
        /// </summary>
        private GameObject m_VehicleTrail;
        public GameObject m_Spring;

        /// <summary>
        /// Set by EnableMotor and read every physics step by the start-line and race fixed-update
        /// handlers.
        /// </summary>
        private bool m_IsSpeederDown = false;

        [SerializeField]
        private GameObject m_SelectedCircle;

        /// <summary>
        /// Reparented to the frame so it follows the vehicle, and moved back under this transform
        /// before an old frame is cleared.
        /// </summary>
        [SerializeField]
        private Transform m_CoinCollider;

        /// <summary>
        /// The debug prefabs are used only by DBGInitializeVehicle, when DBG_ApplyDBGParts is set.
        /// </summary>
        [SerializeField, Header("DEBUG VEHICLE CONSTRUCTION")]
        private HotVehicleFrame m_DBGFramePrefab;

        [SerializeField]
        private HotVehicleEngine m_DBGEnginePrefab;

        [SerializeField]
        private HotVehicleWheel m_DBGDriveWheelPrefab;

        [SerializeField]
        private HotVehicleWheel m_DBGSupportWheelPrefab;

        [SerializeField]
        private HotVehicleBoostItem m_DBGBoostItemPrefab;

        [SerializeField]
        private PlayerAvatarView m_DBGAvatarPrefab;

        /// <summary>
        /// True from Respawn until TeleportDelay finishes. While it is set, stuck detection in
        /// OnRaceFixedUpdate is skipped, so a second respawn cannot start mid-freeze.
        /// </summary>
        private bool m_IsRespawning = false;

        private Vector3 m_AssemblePickupPosition = Vector3.zero;

        /// <summary>
        /// Null until UpdateVehicleParts or DBGInitializeVehicle creates it; the race and
        /// start-line handlers check it before use.
        /// </summary>
        private HotVehicleFrame m_Frame;
        /// <summary>
        /// The wheels are kept so that their HitGroundEvent subscriptions can be removed when a
        /// rebuild replaces them.
        /// </summary>
        private HotVehicleWheel m_DriveWheel;
        private HotVehicleWheel m_SupportWheel;

        /// <summary>
        /// When set, Start builds the debug vehicle and jumps straight to RACE, bypassing assembly
        /// and the start line.
        /// </summary>
        [SerializeField]
        private bool DBG_ApplyDBGParts;

        /// <summary>
        /// ORed with the real speeder flag, so either one drives the engine.
        /// </summary>
        private bool DBG_SpeederDown;

        /// <summary>
        /// Appended to by AddGiftToPlayer, with no duplicate check, so a player gifted twice
        /// appears twice.
        /// </summary>
        private List<HotPlayer> m_GiftToPlayersHistory = new List<HotPlayer>();

        /// <summary>
        /// Head contact from the previous physics step; the hurt sound plays only on the step where
        /// contact begins.
        /// </summary>
        private bool m_WasHeadTouchingGround = false;

        /// <summary>
        /// Seconds summed from fixed steps while the vehicle is stuck or below ground; it resets on
        /// the first step where neither holds.
        /// </summary>
        private float m_FlippedTimer = 0f;

        /// <summary>
        /// True between OnRaceEnter and OnRaceExit; only then do ground impacts play a sound.
        /// </summary>
        private bool m_inRace = false;

        /// <summary>
        /// Time the spring-engine sound last started. With the 1 s cooldown below, a start at 10.0
        /// s followed by a press at 10.6 s stays silent, while a press at 11.2 s plays again.
        /// </summary>
        private float m_SpringEngineTimestamp = 0f;

        private float m_SpringEngineCooldown = 1f;

        private float m_LastTimeVehicleHitSoundPlayed = 0f;
        private float m_MinVehicleHitSoundDelay = 0f;
        /// <summary>
        /// Reused buffer of eight contacts, so OnVehicleHitGround does not allocate an array per
        /// collision.
        /// </summary>
        private ContactPoint2D[] m_HitContacts = new ContactPoint2D[8];

        /// <summary>
        /// The cast holds because CreateSyncState below supplies a HotClientState as the synced
        /// state.
        /// </summary>
        public HotClientState ClientState => (HotClientState) this.BaseClientState;

        public override BaseClientState CreateSyncState() => new HotClientState();

        public HotSceneContext HotSceneContext { get; set; }

        public HotVehicleFrame Frame => this.m_Frame;

        /// <summary>
        /// Ordered part list whose index matches the HotVehiclePartPosition value (see
        /// ReplacePartAtPosition). The progress-button properties read entry 1 as the engine.
        /// </summary>
        public List<IHotVehiclePart> PartPrefabs { get; private set; }

        public IHotVehiclePart GiftPart { get; private set; }

        public HotVehiclePartPosition GiftPartPosition { get; private set; }

        public bool HasPassedFinish { get; set; }

        private bool UseProgressButton
        {
            get
            {
                HotVehicleEngine partPrefab = (HotVehicleEngine) this.PartPrefabs[1];
                if (!partPrefab)
                    return false;
                return false;
            }
        }

        /// <summary>
        /// Reads entry 1 of PartPrefabs as the engine. Returns -1 when that entry is null or
        /// destroyed, otherwise the engine's progress bar duration; PartPrefabs must be set and
        /// hold at least two entries.
        /// </summary>
        private float ProgressButtonDuration
        {
            get
            {
                HotVehicleEngine partPrefab = (HotVehicleEngine) this.PartPrefabs[1];
                if (!partPrefab)
                    return -1f;
                return partPrefab.ProgressBarDuration;
            }
        }

        public List<HotPlayer> GiftToPlayersHistory => m_GiftToPlayersHistory;

        /// <summary>
        /// Registers all five states. START_LINE and RACE also get fixed-update handlers attached
        /// to the returned state, and only RACE gets a per-frame update handler.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.Inject(this.gameObject);
            this.CreateState(HotPlayer.EPlayerState.IDLE, null, new FSMState.OnEnterState(this.OnIdleEnter), null);
            this.CreateState(HotPlayer.EPlayerState.ASSEMBLE, null, new FSMState.OnEnterState(this.OnAssembleEnter), null);
            this.CreateState(HotPlayer.EPlayerState.START_LINE, null, new FSMState.OnEnterState(this.OnStartLineEnter), new FSMState.OnExitState(this.OnStartLineExit)).onFixedUpdateState += new FSMState.OnFixedUpdateState(this.OnStartLineFixedUpdate);
            this.CreateState(HotPlayer.EPlayerState.RACE, new FSMState.OnUpdateState(this.OnRaceUpdate), new FSMState.OnEnterState(this.OnRaceEnter), new FSMState.OnExitState(this.OnRaceExit)).onFixedUpdateState += new FSMState.OnFixedUpdateState(this.OnRaceFixedUpdate);
            this.CreateState(HotPlayer.EPlayerState.RACE_FINISH, null, new FSMState.OnEnterState(this.OnRaceFinishEnter), null);
        }

        /// <summary>
        /// Debug path only: without DBG_ApplyDBGParts the player waits in whatever state other code
        /// sets.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (!this.DBG_ApplyDBGParts)
                return;
            this.DBGInitializeVehicle();
            this.ChangeState(HotPlayer.EPlayerState.RACE);
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Subscribes to the client button events (removed again in OnDestroy), tints the highlight
        /// and trail with the player's colour, and creates the trail hidden under the avatar view.
        /// </summary>
        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // make sure spring is disabled at first
            m_Spring.SetActive(false);

            KNEvents.Instance.AddListener<HotButtonDownMessageEvent>(new KNEvents.KNEventDelegate<HotButtonDownMessageEvent>(this.OnPlayerButtonDownEvent));
            KNEvents.Instance.AddListener<HotButtonUpMessageEvent>(new KNEvents.KNEventDelegate<HotButtonUpMessageEvent>(this.OnPlayerButtonUpEvent));
            PlayerColoredGraphic selectedCircleGraphic = this.m_SelectedCircle.GetComponentInChildren<PlayerColoredGraphic>();
            if (selectedCircleGraphic)
                selectedCircleGraphic.SetPlayer(this.PlayerData);
            ParticleSystemRenderer selectedCircleParticles = this.m_SelectedCircle.GetComponentInChildren<ParticleSystemRenderer>();
            if (selectedCircleParticles)
                MaterialPropertyChanger.Instance.SetColor(selectedCircleParticles, "_Tint", this.PlayerData.AvatarColor);
            this.ShowHighlight(false);

            // Parenting to AvatarView makes the trail move with the avatar wherever the avatar is
            // attached.
            this.m_VehicleTrail = UnityEngine.Object.Instantiate<GameObject>(this.m_VehicleTrailPrefab);
            this.m_VehicleTrail.transform.SetParent(this.AvatarView.transform);
            this.m_VehicleTrail.transform.localPosition = this.m_TrailOffsetFromAvatar;
            this.m_VehicleTrail.transform.localScale = Vector3.one;
            this.m_VehicleTrail.SetActive(false);

            // disable spring for all players at first
            m_Spring.SetActive(false);

            PlayerColoredRenderer trailColoredRenderer = this.m_VehicleTrail.GetComponentInChildren<PlayerColoredRenderer>();
            if (trailColoredRenderer)
                trailColoredRenderer.SetPlayer(this.PlayerData);
            LineRenderer trailLine = this.m_VehicleTrail.GetComponentInChildren<LineRenderer>();
            if (trailLine)
            {
                trailLine.startColor = this.PlayerData.AvatarColor;
                // Only the hue changes at the end; the renderer's existing end alpha is kept, so
                // any fade configured on the prefab survives.
                trailLine.endColor = new Color(this.PlayerData.AvatarColor.r, this.PlayerData.AvatarColor.g, this.PlayerData.AvatarColor.b, trailLine.endColor.a);
            }
            TrailRenderer trailRenderer = this.m_VehicleTrail.GetComponentInChildren<TrailRenderer>();
            if (trailRenderer)
            {
                trailRenderer.startColor = this.PlayerData.AvatarColor;
                // As with the line renderer, the end colour keeps its original alpha, and the
                // material tint is also set to the player colour.
                trailRenderer.endColor = new Color(this.PlayerData.AvatarColor.r, this.PlayerData.AvatarColor.g, this.PlayerData.AvatarColor.b, trailRenderer.endColor.a);
                MaterialPropertyChanger.Instance.SetColor(trailRenderer, "_Color", this.PlayerData.AvatarColor);
            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// Pins the widget at a fixed screen position by turning off its follower, with visibility
        /// options taken from the assemble settings in HotRules and the scale from the server UI
        /// setup.
        /// </summary>
        public void ShowAssembleWidget(Vector3 screenPos)
        {
            D.GameLog($"ShowAssembleWidget - screenPos: {screenPos}, player: {PlayerID}");
            AvatarWidget.ShowName = HotRules.Instance.AssembleWidgetShowName;
            AvatarWidget.AnimalMode = HotRules.Instance.AssembleWidgetShowAnimal;
            AvatarWidget.ShowPhoto = HotRules.Instance.AssembleWidgetShowPhoto;
            AvatarWidget.Mode = HotRules.Instance.AssembleWidgetDisplayMode;
            AvatarWidget.WidgetScale = SceneContext.ServerUI.WidgetSetup.WidgetScale;
            AvatarWidget.Follower.enabled = false;
            AvatarWidget.transform.localPosition = screenPos;
        }

        /// <summary>
        /// Same as ShowAssembleWidget but with the start-line settings. It leaves WidgetScale as it
        /// is, so an earlier EnableWidget(false) keeps the widget hidden.
        /// </summary>
        public void ShowStartLineWidget(Vector3 screenPos)
        {
            D.GameLog($"ShowStartLineWidget - screenPos: {screenPos}, player: {PlayerID}");
            AvatarWidget.ShowName = HotRules.Instance.StartLineWidgetShowName;
            AvatarWidget.AnimalMode = HotRules.Instance.StartLineWidgetShowAnimal;
            AvatarWidget.ShowPhoto = HotRules.Instance.StartLineWidgetShowPhoto;
            AvatarWidget.Mode = HotRules.Instance.StartLineWidgetDisplayMode;
            AvatarWidget.Follower.enabled = false;
            AvatarWidget.transform.localPosition = screenPos;
        }

        public void AddGiftToPlayer(HotPlayer toPlayer)
        {
            m_GiftToPlayersHistory.Add(toPlayer);
        }

        /// <summary>
        /// Hides the widget by scaling it to zero instead of deactivating it; showing it restores
        /// the server UI's configured scale.
        /// </summary>
        public void EnableWidget(bool active)
        {
            AvatarWidget.WidgetScale = active ? SceneContext.ServerUI.WidgetSetup.WidgetScale : 0f;
        }

        private void OnIdleEnter(FSMState fromState)
        {
        }

        /// <summary>
        /// Rebuilds the vehicle with the avatar seated and physics off, which locks the wheels. The
        /// random animator Offset keeps idle animations of different players out of step. The
        /// spring trigger fires only when its animator is active and enabled.
        /// </summary>
        private void OnAssembleEnter(FSMState fromState)
        {
            this.UpdateVehicleParts(true, false);
            this.AvatarView.Animator.SetFloat("Offset", UnityEngine.Random.Range(0f, 1f));
            this.AvatarView.TriggerAnimation("Sitting Idle");
            m_Spring.transform.localPosition = m_SpringOffset;
            if (m_Spring.GetComponent<Animator>().isActiveAndEnabled)
            {
                m_Spring.GetComponent<Animator>().SetTrigger("SpringDown");
            }
            EnableMotor(false);
            ResetVelocity();
            if (m_VehicleTrail)
            {
                m_VehicleTrail.SetActive(false);
            }
        }
        
        /// <summary>
        /// Needs Frame to be built already, because Frame.Type chooses between the two seated
        /// animations. It also resets the client UI to the action button and sets
        /// CurrentRacePosition to byte.MaxValue.
        /// </summary>
        private void OnStartLineEnter(FSMState fromState)
        {
            this.m_Spring.SetActive(false);
            if (Frame.Type == HotVehicleFrame.FrameType.MONSTER_TRUCK ||
               Frame.Type == HotVehicleFrame.FrameType.LONG)
            {
                AvatarView.TriggerAnimation("Sitting No Wheel");
            }
            else
            {
                AvatarView.TriggerAnimation("Seated");
            }
            
            if (ClientState != null)
            {
                HotClientState clientState = ClientState;
                clientState.CurrentRacePosition = byte.MaxValue;
                clientState.UseProgressButton = UseProgressButton;
                clientState.ProgressButtonDuration = ProgressButtonDuration;
                clientState.UIState = UIClientStates.ACTION_BUTTON;
            }
        }
        
        private void OnStartLineExit(FSMState toState)
        {
        }

        /// <summary>
        /// Unlike the start-line entry, this also asks the client to refresh its progress button,
        /// shows the trail, clears any pending respawn flag and turns physics on before notifying
        /// the frame that the race began.
        /// </summary>
        private void OnRaceEnter(FSMState fromState)
        {
            m_inRace = true;
            if (Frame.Type == HotVehicleFrame.FrameType.MONSTER_TRUCK ||
                Frame.Type == HotVehicleFrame.FrameType.LONG)
            {
                AvatarView.TriggerAnimation("Sitting No Wheel");
            }
            else
            {
                AvatarView.TriggerAnimation("Seated");
            }
            
            if (ClientState != null)
            {
                HotClientState clientState = ClientState;
                clientState.CurrentRacePosition = byte.MaxValue;
                clientState.UseProgressButton = UseProgressButton;
                clientState.ProgressButtonDuration = ProgressButtonDuration;
                clientState.UIState = UIClientStates.ACTION_BUTTON;
                clientState.DoRefreshProgressButton = true;
            }

            if (m_VehicleTrail)
            {
                m_VehicleTrail.gameObject.SetActive(true);
            }
            
            this.m_IsRespawning = false;
            this.EnablePhysics(true);
            this.Frame.EnablePhysMaterials(true);
            this.Frame.RaceStarted();
        }
        
        /// <summary>
        /// Passes the speeder state to the engine each physics step even before the race, so
        /// holding the button at the start line already reaches the engine.
        /// </summary>
        private void OnStartLineFixedUpdate()
        {
            if (this.m_Frame != null)
                this.m_Frame.UpdateEngine(this.m_IsSpeederDown || this.DBG_SpeederDown);
        }

        /// <summary>
        /// Hides the trail while the vehicle blinks during a respawn and shows it otherwise.
        /// </summary>
        private void OnRaceUpdate()
        {
            if (this.m_VehicleTrail != null)
                this.m_VehicleTrail.SetActive(!this.IsBlinking());
        }

        /// <summary>
        /// Each physics step drives the engine, enables the spring action button, plays the hurt
        /// sound on new head contact, and runs the stuck and below-ground check that can trigger
        /// Respawn.
        /// </summary>
        private void OnRaceFixedUpdate()
        {
            if (!(this.m_Frame != null))
                return;
            this.Frame.UpdateEngine(this.m_IsSpeederDown || this.DBG_SpeederDown);
            int wheelsOnGroundCount = this.Frame.WheelsOnGroundCount;
            // Only enables the button here; nothing in this handler sets it back to false.
            if (wheelsOnGroundCount > 0 && this.Frame.Engine.Type == HotVehicleEngine.EngineType.SPRING && this.Frame.Engine.IsSpringReady)
            {
                this.ClientState.ActionButtonInteractable = true;
            }
            if (!this.m_WasHeadTouchingGround && this.Frame.IsHeadTouchingGround)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, this.AvatarInfo.AvatarID, false);
            }
            if (!this.m_IsRespawning)
            {
                D.GameLog(this.Frame.Body.velocity.magnitude.ToString());
                // Stuck means fewer than two grounded wheels and a speed below the respawn
                // threshold. For example, one grounded wheel at speed 0.3 against a threshold of
                // 0.5 counts as stuck.
                bool isStuck = wheelsOnGroundCount < 2 && this.Frame.Body.velocity.magnitude < HotRules.Instance.MaxVelocityForRespawn;
                bool isUnderGround = false;
                List<HotVehicleWheel> hotVehicleWheelList = new List<HotVehicleWheel>();
                hotVehicleWheelList.Add(this.Frame.DriveWheel);
                hotVehicleWheelList.Add(this.Frame.SupportWheel);
                List<HotVehicleWheel> list = hotVehicleWheelList;
                foreach (UnityEngine.Component component in list)
                {
                    // A hit on GameplayGround within 10 units straight above a wheel means ground
                    // lies over that wheel, so the vehicle has fallen below the surface.
                    if (Physics2D.Raycast((Vector2) component.transform.position, (Vector2) Vector3.up, 10f, LayerMask.GetMask("GameplayGround")).collider != null)
                        isUnderGround = true;
                }
                if (isStuck || isUnderGround)
                {
                    // With a fixed step of 0.02 s and a FlippedDurationForRespawn of 2, about a
                    // hundred consecutive stuck steps pass before Respawn runs.
                    this.m_FlippedTimer += Time.fixedDeltaTime;
                    if (this.m_FlippedTimer > HotRules.Instance.FlippedDurationForRespawn)
                    {
                        D.GameLog("Player " + this.PlayerID + " flipped over, or clipped through ground. Respawning..");
                        this.Respawn();
                    }
                }
                else
                    this.m_FlippedTimer = 0.0f;
            }
            // Stored after the check so that the next step compares against this step's contact.
            this.m_WasHeadTouchingGround = this.Frame.IsHeadTouchingGround;
        }

        /// <summary>
        /// Moves the frame to a spot near where it is and freezes it: 0.5 above the frame, or 2
        /// above the ground found within 50 units below, tilted to the slope. A ground normal of
        /// (0, 1) gives atan2 90° minus 90°, which is no tilt; a normal of (-0.5, 0.87) gives 120°
        /// minus 90°, a 30° tilt.
        /// </summary>
        private void Respawn()
        {
            this.m_IsRespawning = true;
            this.m_FlippedTimer = 0.0f;
            Vector3 respawnPosition = this.m_Frame.transform.position + 0.5f * Vector3.up;
            Quaternion respawnRotation = Quaternion.identity;
            RaycastHit2D raycastHit2D = Physics2D.Raycast((Vector2) this.m_Frame.transform.position, (Vector2) Vector3.down, 50f, LayerMask.GetMask("GameplayGround"));
            if (raycastHit2D.collider != null)
            {
                respawnPosition = (Vector3) (raycastHit2D.point + 2f * Vector2.up);
                float groundTilt = Mathf.Atan2(raycastHit2D.normal.y, raycastHit2D.normal.x) * Mathf.Rad2Deg - 90f;
                respawnRotation = Quaternion.Euler(0.0f, 0.0f, groundTilt);
            }
            HotTrackManager.TrackInfo currentTrackInfo = ((HotGameState) this.HotSceneContext.GameState).CurrentTrackInfo;
            Transform nextSpawnPoint = currentTrackInfo.Spawn.GetNextSpawnPoint();
            // The x position is clamped so that the vehicle never reappears behind the spawn point
            // returned by GetNextSpawnPoint.
            if (respawnPosition.x < nextSpawnPoint.transform.position.x)
                respawnPosition.x = nextSpawnPoint.transform.position.x;
            // Physics is switched off first, so every body is kinematic with zero velocity while
            // the frame is moved; z is kept from the frame's current position.
            this.EnablePhysics(false);
            this.m_Frame.transform.position = new Vector3(respawnPosition.x, respawnPosition.y, this.m_Frame.transform.position.z);
            this.m_Frame.transform.rotation = respawnRotation;
            // Blinking lasts as long as the freeze that TeleportDelay waits out.
            this.SetBlinkRoot(this.m_Frame.gameObject);
            this.StartBlinking(HotRules.Instance.PlayerRespawnFreezeDuration);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_RESPAWN);
            this.StartCoroutine(this.TeleportDelay());
        }

        /// <summary>
        /// Waits out the freeze, reactivates every mesh renderer's object including inactive ones,
        /// turns physics back on and gives the frame a 20-unit impulse along its local right before
        /// allowing stuck checks again.
        /// </summary>
        private IEnumerator TeleportDelay()
        {
            yield return new WaitForSeconds(HotRules.Instance.PlayerRespawnFreezeDuration);
            foreach (MeshRenderer meshRenderer in this.Frame.GetComponentsInChildren<MeshRenderer>(true))
                meshRenderer.gameObject.SetActive(true);
            this.EnablePhysics(true);
            this.Frame.GetComponent<Rigidbody2D>().AddRelativeForce(Vector2.right * 20f, ForceMode2D.Impulse);
            this.m_IsRespawning = false;
        }

        /// <summary>
        /// Stops the motor and any blinking left over from a respawn in progress when the race
        /// state ends.
        /// </summary>
        private void OnRaceExit(FSMState toState)
        {
            this.m_inRace = false;
            this.EnableMotor(false);
            this.StopBlinking();
        }

        /// <summary>
        /// Stops the motor and hides the engine visuals, then clears HasPassedFinish.
        /// </summary>
        private void OnRaceFinishEnter(FSMState fromState)
        {
            this.EnableMotor(false);
            AvatarView.TriggerAnimation("Win");
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID, false);
            m_Frame.Engine.ShowVisuals(false, false, 0, false);
            HasPassedFinish = false;
        }

        /// <summary>
        /// Every player receives every button event, so the sender's index must match this
        /// PlayerID. Pressing starts the motor only at the start line or in the race.
        /// </summary>
        private void OnPlayerButtonDownEvent(HotButtonDownMessageEvent e)
        {
            if (this.HotSceneContext.PlayerManager.GetPlayerIndex(e.PlayerGuid) != PlayerID)
                return;
            if (this.CurrentState == HotPlayer.EPlayerState.RACE ||
                this.CurrentState == HotPlayer.EPlayerState.START_LINE)
            {
                this.EnableMotor(true);
            }
            
        }

        /// <summary>
        /// Release is also honoured in RACE_FINISH, so a button held across the finish line still
        /// clears the speeder flag.
        /// </summary>
        private void OnPlayerButtonUpEvent(HotButtonUpMessageEvent e)
        {
            if (this.HotSceneContext.PlayerManager.GetPlayerIndex(e.PlayerGuid) != PlayerID)
                return;
            if (this.CurrentState == HotPlayer.EPlayerState.RACE ||
                this.CurrentState == HotPlayer.EPlayerState.START_LINE ||
                this.CurrentState == HotPlayer.EPlayerState.RACE_FINISH)
            {
                this.EnableMotor(false);
            }
        }

        /// <summary>
        /// Stores the caller's list itself, so ReplacePartAtPosition later edits that same list.
        /// </summary>
        public void ApplyAssembleParts(List<IHotVehiclePart> partPrefabs)
        {
            this.PartPrefabs = partPrefabs;
        }
        
        /// <summary>
        /// Sends the single gift part as a string with its slot, switches the client to
        /// PLAYER_CHOICE and starts an action timeout whose callback skips gifting for this player.
        /// </summary>
        public void GiveGiftPart(IHotVehiclePart giftPart, HotVehiclePartPosition giftPos)
        {
            HotRules hotRules = HotRules.Instance;

            string str = hotRules.GetPartsString(new List<IHotVehiclePart>()
            {
                giftPart
            });
            ClientState.CurrentGiftPartString = str;
            ClientState.CurrentPartPosition = (byte)giftPos;
            ClientState.UIState = UIClientStates.PLAYER_CHOICE;
            this.GiftPart = giftPart;
            this.GiftPartPosition = giftPos;

            // The lambda captures this player, so the timeout callback skips gifting for the
            // player who was offered the part.
            HotSceneContext.ServerUI.StartActionTimeout((Action)(() => ((HotPlayerManager)HotSceneContext.PlayerManager).SkipGifting(this)), string.Empty);
        }

        public void SendPartsInfo()
        {
            string partsString = HotRules.Instance.GetPartsString(this.PartPrefabs);
            this.ClientState.PartsOwnedString = partsString;
        }
        
        /// <summary>
        /// Destroys the current vehicle and builds a new one from PartPrefabs. Does nothing if no
        /// parts were given. The list must contain a frame and an engine, because both are used
        /// below without checks.
        /// </summary>
        public void UpdateVehicleParts(bool attachAvatar, bool enablePhysics)
        {
            if (this.PartPrefabs == null)
                return;
            if (this.m_Frame != null)
            {
                // The avatar and coin collider are moved out of the old frame before it is
                // cleared, so they stay with the player.
                this.AvatarView.transform.SetParent(this.m_VisualParent);
                this.m_CoinCollider.transform.SetParent(this.transform);
                this.m_Frame.ClearParts();
                this.m_Frame = null;
            }
            HotVehicleEngine toAttach_engine = null;
            HotVehicleWheel newDriveWheel = null;
            HotVehicleWheel newSupportWheel = null;
            HotVehicleBoostItem toAttach_boostItem = null;
            // Frame, engine and wheel match by exact type, so subclasses are ignored. The boost
            // item matches with "is", and only the first boost is used. The first wheel becomes
            // the drive wheel and every later wheel the support wheel.
            foreach (IHotVehiclePart partPrefab in this.PartPrefabs)
            {
                if (partPrefab.GetType() == typeof (HotVehicleFrame))
                {
                    // The frame's ground-hit handler is moved from any frame created earlier in
                    // this same loop to the new one, so only one frame reports hits.
                    if (this.m_Frame != null)
                        this.m_Frame.HitGroundEvent -= new Action<UnityEngine.Collision2D>(this.OnVehicleHitGround);
                    this.m_Frame = UnityEngine.Object.Instantiate<HotVehicleFrame>((HotVehicleFrame) partPrefab, this.transform);
                    this.m_Frame.transform.position = this.transform.position;
                    this.m_Frame.transform.localRotation = Quaternion.identity;
                    this.m_Frame.HitGroundEvent += new Action<UnityEngine.Collision2D>(this.OnVehicleHitGround);
                }
                else if (partPrefab.GetType() == typeof (HotVehicleEngine))
                {
                    toAttach_engine = UnityEngine.Object.Instantiate<HotVehicleEngine>((HotVehicleEngine) partPrefab, this.transform);
                }
                else if (partPrefab.GetType() == typeof (HotVehicleWheel))
                {
                    if (newDriveWheel == null)
                    {
                        newDriveWheel = UnityEngine.Object.Instantiate<HotVehicleWheel>((HotVehicleWheel) partPrefab, this.transform);
                    }
                    else
                    {
                        newSupportWheel = UnityEngine.Object.Instantiate<HotVehicleWheel>((HotVehicleWheel) partPrefab, this.transform);
                    }
                }
                else if (partPrefab is HotVehicleBoostItem && toAttach_boostItem == null)
                {
                    toAttach_boostItem = UnityEngine.Object.Instantiate<HotVehicleBoostItem>((HotVehicleBoostItem)partPrefab, this.transform);
                    toAttach_boostItem.Initialize(this, this.HotSceneContext);
                }
            }
            // The old wheels' handlers are removed before new ones are added, so each rebuild
            // leaves a single subscription per wheel.
            if (newDriveWheel)
            {
                if (this.m_DriveWheel)
                    this.m_DriveWheel.HitGroundEvent -= new Action<UnityEngine.Collision2D>(this.OnVehicleHitGround);
                this.m_DriveWheel = newDriveWheel;
                this.m_DriveWheel.HitGroundEvent += new Action<UnityEngine.Collision2D>(this.OnVehicleHitGround);
            }
            if (newSupportWheel)
            {
                if (this.m_SupportWheel)
                    this.m_SupportWheel.HitGroundEvent -= new Action<UnityEngine.Collision2D>(this.OnVehicleHitGround);
                this.m_SupportWheel = newSupportWheel;
                this.m_SupportWheel.HitGroundEvent += new Action<UnityEngine.Collision2D>(this.OnVehicleHitGround);
            }
            this.m_Frame.Player = this;
            this.m_Frame.AttachParts(toAttach_engine, newDriveWheel, newSupportWheel, toAttach_boostItem, attachAvatar ? this.AvatarView : (PlayerAvatarView) null);
            // Without a seated avatar, the avatar is placed at the assemble offset and turned 90°
            // about y.
            if (!attachAvatar)
            {
                this.AvatarView.transform.localPosition = this.m_AvatarAssembleOffset;
                this.AvatarView.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            }
            foreach (PlayerColoredRenderer coloredRenderer in this.m_Frame.GetComponentsInChildren<PlayerColoredRenderer>())
                coloredRenderer.SetPlayer(this.PlayerData);
            // Releases the old handle, starts the new engine's sound looping on this transform and
            // stops it at once, so it is ready but silent until EnableMotor plays it.
            m_MotorSoundSource = AudioClipHandle.ReleaseHandle(this.m_MotorSoundSource);
            this.m_MotorSoundSource = AudioHelper.PlayAudio(new GlobalAudioManager.PlayConfig()
                                  {
                                      SoundID = AudioList.Get(toAttach_engine.Stats.SoundsId),
                                      Loop = true,
                                      Target = this.cachedTransform
                                  });
            if (m_MotorSoundSource != null)
            {
                this.m_MotorSoundSource.Stop();
            }
            // The coin collider sits at the frame's origin so that it moves with the vehicle.
            this.m_CoinCollider.transform.SetParent(this.Frame.transform);
            this.m_CoinCollider.transform.localPosition = Vector3.zero;
            this.EnableMotor(false);
            
            // Physics materials are on and the wheels unlocked only when enablePhysics is true;
            // during assembly the wheels stay locked.
            this.Frame.EnablePhysMaterials(enablePhysics);
            this.Frame.LockWheels(!enablePhysics);
        }

        /// <summary>
        /// The slot number is used as the list index, and slots past the end are appended. With
        /// three parts, slot 4 lands at index 3 rather than index 4.
        /// </summary>
        public void ReplacePartAtPosition(HotVehiclePartPosition partPosition, IHotVehiclePart part)
        {
            int index = (int) partPosition;
            if (index < this.PartPrefabs.Count)
                this.PartPrefabs[index] = part;
            else
                this.PartPrefabs.Add(part);
            this.AvatarView.TriggerAnimation("Got Gift");
            this.UpdateVehicleParts(true, false);
            this.SendPartsInfo();
        }

        public void DriveToPoint(Transform spawnPoint) => this.StartCoroutine(this.AnimateDriveToPoint(spawnPoint));

        /// <summary>
        /// Drives the frame right at a constant speed of distance divided by 1.4 s until it reaches
        /// the target x, then freezes physics. Starting at x 0 with a target of 7 gives 5 units/s.
        /// A target to the left skips the loop entirely.
        /// </summary>
        private IEnumerator AnimateDriveToPoint(Transform spawnPoint)
        {
            Vector3 startPosition = this.transform.position;
            Vector3 targetPosition = spawnPoint.position;
            targetPosition.y = startPosition.y;
            float duration = 1.4f;
            float distance = targetPosition.x - startPosition.x;
            while (this.Frame.transform.position.x < targetPosition.x)
            {
                this.Frame.Body.velocity = new Vector2(distance / duration, 0f);
                yield return null;
            }
            this.EnablePhysics(false);
        }

        /// <summary>
        /// Applies to every Rigidbody2D under the player, frame and wheels included. Velocities are
        /// zeroed whether physics is being turned on or off, and disabling makes the bodies
        /// kinematic.
        /// </summary>
        public void EnablePhysics(bool enable)
        {
            foreach (Rigidbody2D body in this.GetComponentsInChildren<Rigidbody2D>())
            {
                body.angularVelocity = 0.0f;
                body.velocity = (Vector2) Vector3.zero;
                body.isKinematic = !enable;
            }
        }

        /// <summary>
        /// Zeroes linear and angular velocity on every child body without touching isKinematic.
        /// </summary>
        public void ResetVelocity()
        {
            foreach (Rigidbody2D body in this.GetComponentsInChildren<Rigidbody2D>())
            {
                body.angularVelocity = 0.0f;
                body.velocity = (Vector2)Vector3.zero;
            }
        }
        
        /// <summary>
        /// The previous visibility is recorded so that the idle animation restarts only when a
        /// visible highlight is hidden, not on every hide call.
        /// </summary>
        public void ShowHighlight(bool show)
        {
            bool activeSelf = this.m_SelectedCircle.gameObject.activeSelf;
            this.m_SelectedCircle.gameObject.SetActive(show);
            if (show)
            {
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SURPRISED, this.AvatarInfo.AvatarID, false);
                AvatarView.TriggerAnimation("Pick Me");
                return;
            }
            if (activeSelf)
            {
                AvatarView.Animator.SetFloat("Offset", UnityEngine.Random.Range(0f, 1f));
                AvatarView.TriggerAnimation("Sitting Idle");
            }
        }

        public void ReceivingPart()
        {
            AvatarView.TriggerAnimation("Look Up Loop");
        }

        /// <summary>
        /// With playSounds false, only the speeder flag changes. A spring engine plays its sound
        /// once from the start, at most once per cooldown, and is not stopped on release; other
        /// engines play and stop the loop. Frame.Engine must exist whenever a sound handle exists.
        /// </summary>
        public void EnableMotor(bool enable, bool playSounds = true)
        {
            m_IsSpeederDown = enable;

            if (playSounds && m_MotorSoundSource != null)
            {
                if (!enable && Frame.Engine.Type != HotVehicleEngine.EngineType.SPRING)
                {
                    this.m_MotorSoundSource.Stop();
                }
                if (enable)
                {
                    if (Frame.Engine.Type == HotVehicleEngine.EngineType.SPRING)
                    {
                        if (Time.time > m_SpringEngineTimestamp + m_SpringEngineCooldown)
                        {
                            this.m_MotorSoundSource.Time = 0f;
                            this.m_MotorSoundSource.Loop = false;
                            this.m_MotorSoundSource.Play();
                            m_SpringEngineTimestamp = Time.time;
                        }
                    }
                    else
                    {
                        m_MotorSoundSource.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Has no effect when no motor sound handle exists.
        /// </summary>
        public void SetMotorSoundPitch(float soundPitch)
        {
            if (m_MotorSoundSource != null)
            {
                m_MotorSoundSource.Pitch = soundPitch;
            }
        }
        
        /// <summary>
        /// Builds a fixed debug vehicle and its own avatar instance without setting the frame's
        /// Player or subscribing to ground hits, then makes the camera track this object.
        /// </summary>
        private void DBGInitializeVehicle()
        {
            this.m_Frame = UnityEngine.Object.Instantiate<HotVehicleFrame>(this.m_DBGFramePrefab, this.transform);
            this.m_Frame.transform.position = this.transform.position;
            HotVehicleEngine hotVehicleEngine = UnityEngine.Object.Instantiate<HotVehicleEngine>(this.m_DBGEnginePrefab, this.transform);
            HotVehicleWheel driveWheel = UnityEngine.Object.Instantiate<HotVehicleWheel>(this.m_DBGDriveWheelPrefab, this.transform);
            HotVehicleWheel supportWheel = UnityEngine.Object.Instantiate<HotVehicleWheel>(this.m_DBGSupportWheelPrefab, this.transform);
            PlayerAvatarView playerAvatarView = UnityEngine.Object.Instantiate<PlayerAvatarView>(this.m_DBGAvatarPrefab, this.transform);
            this.m_Frame.AttachParts(hotVehicleEngine, driveWheel, supportWheel, null, playerAvatarView);
            this.m_CameraTrackedObject.TrackMe();
        }

        /// <summary>
        /// Plays the impact sound during the race, at most once per minimum gap, when the relative
        /// velocity along the first contact normal exceeds the rule threshold. A relative velocity
        /// of (3, -4) against a normal of (0, -1) gives 0.8 × 5 = 4.
        /// </summary>
        private void OnVehicleHitGround(Collision2D collision)
        {
            if (m_inRace && Time.time - this.m_LastTimeVehicleHitSoundPlayed > m_MinVehicleHitSoundDelay)
            {
                // may not contain all contact points, depending on contactPointCapacityPerCollider
                // but the first is enough for our checks
                collision.GetContacts(m_HitContacts);
                float speed = Vector3.Dot(collision.relativeVelocity.normalized, m_HitContacts[0].normal) * collision.relativeVelocity.magnitude;
                if (speed > HotRules.Instance.MinContactVelocityMagSound)
                {
                    AudioHelper.PlayAudio(AudioList.Sounds.HOT_VEHICLE_GROUND_IMPACT);
                    m_LastTimeVehicleHitSoundPlayed = Time.time;
                }
            }
        }

        /// <summary>
        /// Releases the motor sound handle so that a disabled player leaves no sound playing.
        /// </summary>
        protected override void OnDisable()
        {
            m_MotorSoundSource = AudioClipHandle.ReleaseHandle(m_MotorSoundSource);
            base.OnDisable();
        }

        /// <summary>
        /// Removes the two button listeners added in OnPlayerInitialized.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<HotButtonDownMessageEvent>(new KNEvents.KNEventDelegate<HotButtonDownMessageEvent>(this.OnPlayerButtonDownEvent));
            KNEvents.Instance.RemoveListener<HotButtonUpMessageEvent>(new KNEvents.KNEventDelegate<HotButtonUpMessageEvent>(this.OnPlayerButtonUpEvent));
        }
    }
}
