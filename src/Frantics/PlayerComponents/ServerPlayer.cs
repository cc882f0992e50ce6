/*
 * Runs one player's server-side object. It manages the avatar view, the props and boost items
 * attached to it, sabotage icons and effects, an optional floor indicator and aiming arrow,
 * movement on and off, and the round win/lose states of a finite state machine. Awake gives every
 * attachment slot an empty list and registers the WIN_ROUND and LOSE_ROUND coroutine states.
 * CreateAvatarAndInitialize or Initialize then sets the player ID, avatar view and PlayerData, and
 * calls OnPlayerInitialized, which builds the indicators and points the avatar widget at this
 * transform. Boost visuals and props both pass through AttachItem, so UpdateSlotItems decides
 * which item shows in each slot.
 */
using DG.Tweening;
using Frantics.Auction;
using Frantics.Avatars;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.UI;
using Frantics.UIServer;
using GalvoNor;
using LansaRex.Trophies;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.PlayerComponents
{
    /// <summary>
    /// Subclasses extend behaviour through the virtual round-state handlers, OnPlayerInitialized,
    /// UpdateAimingArrow, CreateSyncState and the boost and stat methods. Many members read
    /// PlayerData, SceneContext or m_AvatarView without checks, so they expect injection in Awake
    /// and a completed Initialize.
    /// </summary>
    public class ServerPlayer : FiniteStateMachine, Core.ISceneContextInjector
    {
        /// <summary>
        /// Awake registers only WIN_ROUND and LOSE_ROUND as states, each with coroutine enter
        /// handlers.
        /// </summary>
        public enum EGenericPlayerState
        {
            WIN_ROUND,
            LOSE_ROUND,
            HIGHEST
        }

        private bool m_OnObjective = false;

        [SerializeField]
        private RuntimeAnimatorController m_AnimationController;
        [SerializeField]
        protected Transform m_VisualParent;
        [SerializeField]
        private GameObject m_FloorIndicatorPrefab = null;
        [SerializeField]
        private GameObject m_ProjectedFloorIndicatorPrefab = null;
        /// <summary>
        /// Built on first demand, either by the FloorIndicator getter or by OnPlayerInitialized,
        /// and then reused.
        /// </summary>
        private BaseFloorIndicator m_FloorIndicator = null;
        /// <summary>
        /// Gates whether OnPlayerInitialized builds the floor indicator and sets the indicator's
        /// active state when it is created. The FloorIndicator getter still builds one when this is
        /// false, but leaves it inactive.
        /// </summary>
        [SerializeField]
        private bool b_UseAnyFloorIndicator = false;
        /// <summary>
        /// Picks the projected prefab over the plain one, and also skips the 90 degree tilt that
        /// InitialiseFloorIndicator gives the plain one.
        /// </summary>
        [SerializeField]
        private bool b_UseProjectedFloorIndicator = false;

        [SerializeField]
        private GameObject m_AimingArrowPrefab = null;
        private GenericAimingArrow m_AimingArrow = null;
        /// <summary>
        /// Gates arrow creation in OnPlayerInitialized, the arrow's active state, and the per-frame
        /// UpdateAimingArrow call.
        /// </summary>
        [SerializeField]
        private bool b_UseAnyArrowIndicator = false;

        [SerializeField]
        private bool b_UseProtobody = false;

        private BlinkRimEffect m_BlinkEffect;
        /// <summary>
        /// Defaults in Awake to the visual parent. SetBlinkRoot can replace it with a non-null
        /// object.
        /// </summary>
        private GameObject m_BlinkRoot;

        [Header("Sabotage")]
        protected List<GameObject> m_SabotageVisuals = new List<GameObject>();
        /// <summary>
        /// Holds one pop-up icon per sabotage type. The icon is created the first time that type is
        /// applied and re-triggered on later applications instead of being recreated.
        /// </summary>
        private Dictionary<BoostType, UIServerImageScaleAnimation> m_SabotageIconDict = new Dictionary<BoostType, UIServerImageScaleAnimation>();

        /// <summary>
        /// The base share of the rigidbody's mass. The OriginalMass setter swaps this share out
        /// while keeping any extra mass added on top.
        /// </summary>
        protected float m_OriginalMass = 1f;

        private int m_PlayerID = -1;
        private bool m_IsActive;
        protected bool m_IsAlive = true;
        /// <summary>
        /// Counts Moonshine sabotages since the last Reset. ApplySabotage checks it with equality,
        /// so the trophy unlock runs once per count, on the third.
        /// </summary>
        private int m_MoonshinedCount;

        private PlayerAvatarView m_AvatarView = null;
        private PlayerAvatarWidget m_AvatarWidget = null;
        private List<BoostItem> m_CurrentBoosts = new List<BoostItem>();
        private List<GameObject> m_CurrentProps = new List<GameObject>();
        protected PlayerMovementController m_PlayerMovementController = null;
        protected LansaRex.CameraSystem.CameraTrackedObject m_CameraTrackedObject = null;

        public Core.ServerSceneContext SceneContext { get; set; }

        private AvatarInfo m_AvatarInfo;
        private Core.PlayerData m_PlayerData;
        private GalvoNor.AI.BaseAI m_AI;

        public bool OnObjective
        {
            get { return m_OnObjective; }
            set { m_OnObjective = value; }
        }

        public Transform VisualsRoot => m_VisualParent;

        public BaseFloorIndicator FloorIndicator
        {
            get
            {
                if (m_FloorIndicator == null)
                {
                    InitialiseFloorIndicator();
                }
                return m_FloorIndicator;
            }
        }

        public GenericAimingArrow ArrowIndicator
        {
            get
            {
                if (m_AimingArrow == null)
                {
                    InitializeAimingArrow();
                }
                return m_AimingArrow;
            }
        }

        /// <summary>
        /// One list per AttacherItemSlot value, filled in Awake. AttachItem, DetachItem and
        /// UpdateSlotItems index it directly and rely on every slot already having a key.
        /// </summary>
        public Dictionary<AttacherItemSlot, List<AvatarItemAttacher>> m_AttachedItems = new Dictionary<AttacherItemSlot, List<AvatarItemAttacher>>();

        public float OriginalMass
        {
            get { return m_OriginalMass; }
            set
            {
                // Replaces the old base mass with the new one and keeps the rest. Example: mass 3
                // with base 1, set to 2, gives 3 - 1 + 2 = 4.
                cachedRigidbody.mass = cachedRigidbody.mass - m_OriginalMass + value;
                m_OriginalMass = value;
            }
        }

        public int ScoreMultiplier
        {
            // Any number of DoubleScore boosts still gives 2, since only presence is checked.
            get { return HasTypeOfBoost(BoostType.DoubleScore) ? 2 : 1; }
        }

        public int PlayerID { get { return m_PlayerID; } }
        public bool IsActive { get { return m_IsActive; } }
        public bool IsAlive
        {
            get { return m_IsAlive; }
            set
            {
                m_IsAlive = value;
                // Notifies the player manager so its alive count is refreshed. Reset writes
                // m_IsAlive directly and so does not trigger this.
                SceneContext.PlayerManager.UpdateAlivePlayers();
            }
        }

        public bool HasAnyBoost { get { return m_CurrentBoosts.Count > 0; } }
        public PlayerAvatarView AvatarView { get { return m_AvatarView; } }
        public PlayerAvatarWidget AvatarWidget
        {
            get
            {
                // Asks the scene UI for this player's widget on first use and caches it. If the UI
                // returns null, the next access asks again.
                if (m_AvatarWidget == null)
                {
                    m_AvatarWidget = SceneContext.ServerUI.GetPlayerAvatarWidget(PlayerData);
                }

                return m_AvatarWidget;
            }
        }

        public AvatarInfo AvatarInfo
        {
            get { return m_AvatarInfo; }
            set { m_AvatarInfo = value; }
        }

        public Core.PlayerData PlayerData
        {
            get { return m_PlayerData; }
            set { m_PlayerData = value; }
        }

        public GalvoNor.AI.BaseAI AI
        {
            get { return m_AI; }
            set { m_AI = value; }
        }

        /// <summary>
        /// Reads through m_PlayerData, so it is only usable after Initialize or a PlayerData
        /// assignment.
        /// </summary>
        public string Guid { get { return m_PlayerData.Guid; } }
        public UIClient.BaseClientState BaseClientState { get { return m_ClientState; } }

        /// <summary>
        /// Initialize replaces this only when it is given a non-null state, so an earlier state
        /// survives a later call with null.
        /// </summary>
        private UIClient.BaseClientState m_ClientState;

        public virtual UIClient.BaseClientState CreateSyncState()
        {
            return new UIClient.BaseClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            // Register as Scene Context Injector and cache a reference to the scene context
            this.Inject(cachedGameObject);

            // Must run before any AttachItem call, because attaching indexes m_AttachedItems by
            // slot without checking for the key.
            foreach (AttacherItemSlot slot in Enum.GetValues(typeof(AttacherItemSlot)))
            {
                m_AttachedItems.Add(slot, new List<AvatarItemAttacher>());
            }

            // The blink effect is optional. When the visual root has none, the blinking helpers
            // below do nothing.
            m_BlinkEffect = VisualsRoot.GetComponent<BlinkRimEffect>();

            if (m_BlinkEffect != null)
            {
                m_BlinkEffect.SetPlayer(this);
            }

            m_BlinkRoot = m_VisualParent.gameObject;

            // The camera tracking component is added at runtime rather than expected on the
            // prefab.
            m_CameraTrackedObject = gameObject.AddComponent<LansaRex.CameraSystem.CameraTrackedObject>();
            m_PlayerMovementController = GetComponent<PlayerMovementController>();

            // The states have no per-frame update. Each has a coroutine run on enter and a plain
            // method run on exit.
            CreateCoroutineState(EGenericPlayerState.WIN_ROUND, null, WinRoundOnEnter, WinRoundOnExit);
            CreateCoroutineState(EGenericPlayerState.LOSE_ROUND, null, LoseRoundOnEnter, LoseRoundOnExit);
        }

        protected override void Update()
        {
            base.Update();

            // Keeps the aiming arrow in step every frame after the base state machine update.
            UpdateAimingArrowGeneral();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The widget this player holds goes with it; the scene UI is not asked again, as it may
            // already be gone when the whole scene is unloaded.
            if (m_AvatarWidget != null)
            {
                Destroy(m_AvatarWidget.gameObject);
            }

            // The arrow is only parented when m_VisualParent existed at creation, so it may be a
            // root object that would otherwise outlive this player.
            if (m_AimingArrow != null)
            {
                Destroy(m_AimingArrow.cachedGameObject);
                m_AimingArrow = null;
            }
        }

        /// <summary>
        /// Used with RemoveAll to drop entries whose Unity objects were destroyed, because those
        /// compare equal to null.
        /// </summary>
        private static Predicate<BoostItem> removeNullBoosts = (x) => x == null;
        private static Predicate<AvatarItemAttacher> removeNullItem = (x) => x == null;

        /// <summary>
        /// Plays the win trigger and the avatar's celebrate sound, then finishes after one frame.
        /// </summary>
        protected virtual IEnumerator WinRoundOnEnter(FSMState fromState)
        {
            SetAnimationTrigger("Win");

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID);

            yield return null;
        }

        protected virtual void WinRoundOnExit(FSMState toState)
        {
        }

        protected virtual IEnumerator LoseRoundOnEnter(FSMState fromState)
        {
            SetAnimationTrigger("Lose");
            yield return null;
        }

        protected virtual void LoseRoundOnExit(FSMState toState)
        {
        }

        /// <summary>
        /// Always counts the death and hides the sabotage icons. The dead event is raised only when
        /// IsAlive is already false, so callers must clear IsAlive before calling this.
        /// </summary>
        protected void Died()
        {
            AddToStat(PlayerStatisticsType.DIED_COUNT, 1);

            HideAllSabotageIcons();

            if (!IsAlive)
            {
                KNEvents.Instance.Raise(new OnPlayerDeadEvent
                {
                    Player = this
                });
            }
        }

        /// <summary>
        /// Replaces any existing view with a new one from the factory under the visual parent, then
        /// attaches PlayerData's props before Initialize runs. AttachAllProps reads PlayerData at
        /// that point, so PlayerData must already be assigned. The widget passed on is null, which
        /// leaves the AvatarWidget getter to fetch it lazily.
        /// </summary>
        public void CreateAvatarAndInitialize(int playerID, int avatarID, string playerGuid, RectTransform widgetParent, UIClient.BaseClientState clientState)
        {
            if (m_AvatarView)
            {
                Destroy(m_AvatarView.gameObject);
            }

            D.CoreLog("Create Avatar And Initialize. Player ID = " + playerID + ". Avatar ID = " + avatarID + ". Player GUID = " + playerGuid, null);

            PlayerAvatarView avatarView = PlayerAvatarFactory.Instance.InstantiatePlayerAvatar(playerGuid, m_VisualParent.transform, m_AnimationController, false, b_UseProtobody);
            AttachAllProps();

            Initialize(playerID, avatarView, null, playerGuid, widgetParent, clientState);
        }

        public void Initialize(int playerID, PlayerAvatarView avatarView, PlayerAvatarWidget avatarWidget, string playerGuid, RectTransform widgetParent, UIClient.BaseClientState clientState = null, bool keepAnimationController = false)
        {
            m_PlayerID = playerID;
            // Appends the ID to the object name, for example "Player" becomes "Player3".
            // RecreateAvatarView appends it again.
            name += m_PlayerID;

            if (avatarView)
            {
                m_AvatarView = avatarView;

                // With keepAnimationController set, the view keeps whatever controller it already
                // has.
                if (!keepAnimationController)
                {
                    m_AvatarView.SetAnimationController(m_AnimationController);
                }

                // The avatar info comes from the network manager's record for this guid. The same
                // record becomes m_PlayerData below.
                AvatarInfo pai = Core.MyNetworkManager.Instance.GetPlayerData(playerGuid).Avatar;
                m_AvatarView.AvatarInfo = pai;

                AvatarInfo = pai;
            }

            // Re-runs the hat slot so a fresh view receives the parameters of the hat currently
            // shown.
            if (m_AvatarView != null && m_AttachedItems.ContainsKey(AttacherItemSlot.HAT) && m_AttachedItems[AttacherItemSlot.HAT].Count > 0)
            {
                UpdateSlotItems(AttacherItemSlot.HAT);
            }

            m_PlayerData = Core.MyNetworkManager.Instance.GetPlayerData(playerGuid);

            if (clientState != null)
                m_ClientState = clientState;

            // Called last because the indicators' SetPlayer calls and the widget lookup read
            // PlayerData and the player ID set above.
            OnPlayerInitialized();
        }

        /// <summary>
        /// Rebuilds the view from the stored Guid and PlayerData, so it only works after
        /// Initialize. The new view always gets this object's controller.
        /// </summary>
        public void RecreateAvatarView(RectTransform widgetParent)
        {
            if (m_AvatarView)
            {
                Destroy(m_AvatarView.gameObject);
            }

            name += m_PlayerID;

            PlayerAvatarView avatarView = PlayerAvatarFactory.Instance.InstantiatePlayerAvatar(Guid, m_VisualParent.transform, m_AnimationController, false, b_UseProtobody, false, true);
            AttachAllProps();
            if (avatarView)
            {
                m_AvatarView = avatarView;
                m_AvatarView.SetAnimationController(m_AnimationController);

                AvatarInfo pai = PlayerData.Avatar;
                m_AvatarView.AvatarInfo = pai;

                AvatarInfo = pai;

                if (m_AttachedItems.ContainsKey(AttacherItemSlot.HAT) && m_AttachedItems[AttacherItemSlot.HAT].Count > 0)
                {
                    UpdateSlotItems(AttacherItemSlot.HAT);
                }
            }
        }

        public void SetWidgetOffset(Vector2 offset)
        {
            // The getter may fetch the widget here. A null result is logged and nothing changes.
            if (AvatarWidget == null)
            {
                D.CoreError("Widget not ready!", null);
                return;
            }
            UIFollower follower = AvatarWidget.Follower;
            follower.Offset = offset;
        }

        /// <summary>
        /// Builds each indicator only when its flag is on and a prefab exists, then makes the
        /// widget follow this transform.
        /// </summary>
        protected virtual void OnPlayerInitialized()
        {
            if (b_UseAnyFloorIndicator)
            {
                if (m_ProjectedFloorIndicatorPrefab != null ||
                    m_FloorIndicatorPrefab != null)
                {
                    InitialiseFloorIndicator();
                }
            }


            if (b_UseAnyArrowIndicator)
            {
                if (m_AimingArrowPrefab != null)
                {
                    InitializeAimingArrow();
                }
            }

            if (AvatarWidget != null)
            {
                AvatarWidget.Follower.GameObjectToFollow = transform;
            }            
        }

        /// <summary>
        /// These animation helpers pass straight through to m_AvatarView and assume a view has been
        /// set.
        /// </summary>
        protected void SetAnimationTrigger(string anim)
        {
            m_AvatarView.TriggerAnimation(anim);
        }

        protected void SetAnimationTrigger(int animId)
        {
            m_AvatarView.TriggerAnimation(animId);
        }

        protected void ResetAnimationTrigger(string anim)
        {
            m_AvatarView.ResetAnimationTrigger(anim);
        }

        protected void ResetAnimationTrigger(int animId)
        {
            m_AvatarView.ResetAnimationTrigger(animId);
        }

        protected void SetAnimationParameter(string name, int val)
        {
            m_AvatarView.SetParameter(name, val);
        }

        protected void SetAnimationParameter(int animId, int val)
        {
            m_AvatarView.SetParameter(animId, val);
        }

        protected void SetAnimationParameter(string name, float val)
        {
            m_AvatarView.SetParameter(name, val);
        }

        protected void SetAnimationParameter(int animId, float val)
        {
            m_AvatarView.SetParameter(animId, val);
        }

        protected void SetAnimationParameter(string name, bool val)
        {
            m_AvatarView.SetParameter(name, val);
        }

        protected void SetAnimationParameter(int animId, bool val)
        {
            m_AvatarView.SetParameter(animId, val);
        }

        /// <summary>
        /// The boost is listed first, then told about its owner. Each of its visuals goes through
        /// AttachItem so slot priority decides what shows.
        /// </summary>
        public virtual void AttachBoost(BoostItem boost, bool resetTimer = true)
        {
            m_CurrentBoosts.Add(boost);
            boost.AttachedToPlayer(this, resetTimer);
            foreach (var visual in boost.VisualsList)
            {
                AttachItem(visual);
            }
        }

        public virtual void ApplyCurrentBoosts(bool consume = true)
        {
            // Purging destroyed boosts first keeps them from counting in HasTypeOfBoost below.
            m_CurrentBoosts.RemoveAll(removeNullBoosts);

            foreach (var item in PlayerData.OwnBoosts)
            {
                // Skips Undefined entries and types already held. For example, OwnBoosts of
                // [DoubleScore, DoubleScore] attaches only one DoubleScore boost.
                if (item != BoostType.Undefined && !HasTypeOfBoost(item))
                {
                    GameObject boostGO = Instantiate(BoostItemFactory.Instance.GetBoostPrefab(item), transform);

                    AttachBoost(boostGO.GetComponent<BoostItem>(), true);
                }
            }

            // Clearing the stored boosts stops a later call from re-applying them. With consume
            // false they remain in PlayerData.
            if (consume)
            {
                PlayerData.ClearBoosts();
            }
        }

        public bool HasTypeOfBoost(BoostType itemType)
        {
            return m_CurrentBoosts.Any((BoostItem b) => b.ItemType == itemType);
        }

        public void RemoveAllSabotages(bool destroyAfterRemoval = false)
        {
            // Iterates over a copy because RemoveBoost removes from m_CurrentBoosts during the
            // loop.
            var originalBoosts = new List<BoostItem>(m_CurrentBoosts);

            for (int i = 0; i < originalBoosts.Count; i++)
            {
                if (originalBoosts[i].IsSabotageItem)
                {
                    RemoveBoost(originalBoosts[i], destroyAfterRemoval);
                }
            }
        }

        public void RemoveAllBoosts(bool destroyAfterRemoval = false)
        {
            var originalBoosts = new List<BoostItem>(m_CurrentBoosts);

            for (int i = 0; i < originalBoosts.Count; i++)
            {
                RemoveBoost(originalBoosts[i], destroyAfterRemoval);
            }

            // The final Clear also drops null entries that RemoveBoost skipped.
            m_CurrentBoosts.Clear();
        }

        /// <summary>
        /// Ignores null. A boost not in the list is still detached, and so are its visuals.
        /// </summary>
        public virtual void RemoveBoost(BoostItem boost, bool destroyAfterRemoval = false)
        {
            if (boost == null)
            {
                return;
            }

            m_CurrentBoosts.Remove(boost);
            boost.DetachedFromPlayer(destroyAfterRemoval);

            foreach (var visual in boost.VisualsList)
            {
                DetachItem(visual, destroyAfterRemoval);
            }

        }

        public virtual void RemoveBoostsOfType(BoostType boostType)
        {
            // Snapshots the matches first because RemoveBoost edits the list. Every match is
            // destroyed.
            var itemsToRemove = m_CurrentBoosts.Where(b => b.ItemType == boostType).ToList();
            foreach (BoostItem item in itemsToRemove)
            {
                RemoveBoost(item, true);
            }
        }

        protected BoostItem FindBoost(BoostType type)
        {
            return m_CurrentBoosts.FirstOrDefault((BoostItem b) => b.ItemType == type);
        }

        /// <summary>
        /// An expired boost is removed and destroyed.
        /// </summary>
        public virtual void BoostExpired(BoostItem item)
        {
            RemoveBoost(item, true);
        }

        /// <summary>
        /// The icon appears only when the factory has a sprite for the type. The sabotage boost is
        /// attached and the event raised either way.
        /// </summary>
        public virtual void ApplySabotage(BoostType boostType)
        {
            Sprite icon = BoostItemFactory.Instance.GetBoostSprite(boostType);
            if (icon != null)
            {

                if (!m_SabotageIconDict.ContainsKey(boostType))
                {
                    var sabConfig = SceneContext.GameRules.Sabotage;

                    var visual = SceneContext.ServerUI.CreateScalingImageOnPlayer(VisualsRoot, icon, sabConfig.PopUpOffset, 0f, sabConfig.PopUpScale, sabConfig.PopUpDuration, sabConfig.PopUpCurve, true);
                    var follower = visual.GetComponent<UIFollower>();
                    follower.Offset = new Vector2(95, -20);
                    visual.name = PlayerData.PlayerName + "_" + boostType + "_Icon";
                    m_SabotageIconDict.Add(boostType, visual);
                }

                // Triggered on every application, so repeat sabotages of one type replay the same
                // icon's pop-up.
                m_SabotageIconDict[boostType].Trigger();
            }

            GameObject sabotageGO = Instantiate(BoostItemFactory.Instance.GetBoostPrefab(boostType), transform);

            AttachBoost(sabotageGO.GetComponent<BoostItem>());

            // The count is kept per type by FlowManager. While it stays at or below
            // SabotageFisttimesVOTimes the first-times voice line plays. For example, with a
            // setting of 2, applications 1 and 2 use it and 3 onward use the regular line.
            int sabotageCount = FlowManager.Instance.IncrementSabogateCount(boostType);

            switch (boostType)
            {
                case BoostType.Frozen:
                    AudioHelper.PlayAudio(sabotageCount > FranticsSettings.FlowConfig.SabotageFisttimesVOTimes ? AudioList.Sounds.GEN_FOX_FREEZERAY : AudioList.Sounds.GEN_FOX_FREEZERAY_FIRSTTIMES);
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SURPRISED, AvatarInfo.AvatarID);
                    AudioHelper.PlayAudio(AudioList.Sounds.GEN_FREEZERAY);
                    ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_FREEZERAY, Vector3.zero, Vector3.forward, 2f, false, VisualsRoot.transform, true);

                    break;
                case BoostType.Moonshine:
                    AudioHelper.PlayAudio(sabotageCount > FranticsSettings.FlowConfig.SabotageFisttimesVOTimes ? AudioList.Sounds.GEN_FOX_HOTSAUCE : AudioList.Sounds.GEN_FOX_HOTSAUCE_FIRSTTIMES);
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_MOONSHINEDRINK, AvatarInfo.AvatarID);
                    m_MoonshinedCount++;
                    // AI-controlled players never unlock the trophy.
                    if (m_MoonshinedCount == 3 && !PlayerData.IsControlledByAI)
                    {
                        TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.MOONSHINED_THREE_TIMES);
                    }
                    break;
                case BoostType.BottleRocket:
                    AudioHelper.PlayAudio(sabotageCount > FranticsSettings.FlowConfig.SabotageFisttimesVOTimes ? AudioList.Sounds.GEN_FOX_BOTTLEROCKET : AudioList.Sounds.GEN_FOX_BOTTLEROCKET_FIRSTTIMES);
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SURPRISED, AvatarInfo.AvatarID);
                    break;
                default:
                    break;
            }

            // Sent for every sabotage type, after the boost is attached.
            KNEvents.Instance.Raise(new Sabotages.Sabotage_SendSabotage()
            {
                SelectedSabotageType = boostType,
                TargetPlayerGuid = Guid
            });
        }

        public void GiveCoins(int coinsCount)
        {
            // The rain runs as a coroutine on this object, one coin per step.
            StartCoroutine(AnimateCoinRain(coinsCount));
        }

        IEnumerator AnimateCoinRain(int coinsCount)
        {
            for (int i = 0; i < coinsCount; i++)
            {
                SpawnCoin(false);
                // Waits 0.05 to 0.1 seconds between coins, so for example 10 coins take roughly
                // 0.5 to 1 second.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.1f));
            }
        }

        private void SpawnCoin(bool playAudio)
        {
            // Coins spawn at a random local x and z within plus or minus 0.2, and 5 units up in
            // this player's local space.
            Vector2 coinRange = new Vector2(-0.2f, 0.2f);
            Vector2 coinRangeDepth = new Vector2(-0.2f, 0.2f);

            if (playAudio)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_COIN_HIT_GROUND);
            }

            GameObject newPer = GameObject.Instantiate(PlayerAvatarFactory.Instance.FoxFavoriteCoinPrefab) as GameObject;
            // The local position set next overrides whatever world position the parenting
            // preserved.
            newPer.transform.SetParent(this.transform, true);
            newPer.transform.localPosition = new Vector3(UnityEngine.Random.Range(coinRange.x, coinRange.y), 5, UnityEngine.Random.Range(coinRangeDepth.x, coinRangeDepth.y));
            newPer.transform.rotation = Quaternion.identity;
            newPer.SetActive(true);
        }

        public void ShowAllSabotageIcons()
        {
            // Destroyed icons are skipped, but their dictionary entries remain, so ApplySabotage
            // keeps reusing the key.
            foreach (var item in m_SabotageIconDict)
            {
                if (item.Value != null)
                {
                    item.Value.cachedGameObject.SetActive(true);
                }
            }
        }

        public void HideAllSabotageIcons()
        {
            foreach (var item in m_SabotageIconDict)
            {
                if (item.Value != null)
                {
                    item.Value.cachedGameObject.SetActive(false);
                }
            }
        }

        [ContextMenu("ClearSabotage")]
        protected virtual void ClearSabotages()
        {
            // Each visual is destroyed before the list is emptied, and the icons are hidden after.
            for (int i = 0; i < m_SabotageVisuals.Count; i++)
            {
                Destroy(m_SabotageVisuals[i]);
            }
            m_SabotageVisuals.Clear();

            HideAllSabotageIcons();
        }

        /// <summary>
        /// Adds everything in PlayerData.Props without first removing props already attached.
        /// </summary>
        public void AttachAllProps()
        {
            for (int i = 0; i < PlayerData.Props.Count; i++)
            {
                AvatarProps propType = PlayerData.Props[i];
                AttachProp(propType);
            }
        }

        public void AttachProp(AvatarProps propType)
        {
            // One prop may yield several attachers. Each attacher's GameObject is tracked so
            // RemoveProp can find it later.
            var attachers = PlayerAvatarFactory.Instance.InstantiateProp(propType);

            foreach (var attacher in attachers)
            {
                m_CurrentProps.Add(attacher.gameObject);
                AttachItem(attacher);
            }
        }

        public void RemoveProp(GameObject go)
        {
            if (go != null)
            {
                m_CurrentProps.Remove(go);

                // The attacher is looked up on the object or its children. It is detached and then
                // destroyed.
                DetachItem(go.GetComponentInChildren<AvatarItemAttacher>(), true);
            }
        }

        public void RemoveAllProps()
        {
            // Works on a copy because RemoveProp removes from m_CurrentProps.
            var originalProps = new List<GameObject>(m_CurrentProps);

            for (int i = 0; i < originalProps.Count; i++)
            {
                RemoveProp(originalProps[i]);
            }

            m_CurrentProps.Clear();
        }

        /// <summary>
        /// Clears the stored and attached props, then rolls each unlocked prop in list order. Every
        /// success halves the chance of the props after it. For example, with base chances of 0.5
        /// each, a first hit drops the next roll to 0.25 and a second hit drops it to 0.125. When
        /// props are disallowed, the player ends with none.
        /// </summary>
        public void RandomizeProps()
        {
            PlayerData.Props.Clear();
            RemoveAllProps();

            if (Frantics.FranticsSettings.FlowConfig.AllowAvatarProps)
            {
                float modifier = 1.0f;

                var propList = PlayerAvatarFactory.Instance.GetPropFactory().GetAllUnlockedProps();

                for (int i = 0; i < propList.Count; i++)
                {
                    AvatarProps item = propList[i];
                    float chance = PlayerAvatarFactory.Instance.GetPropChance(item) * modifier;

                    if (UnityEngine.Random.value < chance)
                    {
                        modifier *= 0.5f;

                        PlayerData.Props.Add(item);
                        AttachProp(item);
                    }
                }
            }
        }

        public void AttachItem(AvatarItemAttacher attacher)
        {
            // The attacher is parented to the visual root before its slot is re-evaluated.
            attacher.AttachedToAvatar(VisualsRoot.gameObject);
            m_AttachedItems[attacher.Config.Slot].Add(attacher);
            UpdateSlotItems(attacher.Config.Slot);
        }

        public void DetachItem(AvatarItemAttacher attacher, bool destroyAfterRemoval = false)
        {
            if (attacher != null)
            {
                attacher.DetachedFromAvatar();
                m_AttachedItems[attacher.Config.Slot].Remove(attacher);
                UpdateSlotItems(attacher.Config.Slot);
                // Destroyed only after leaving the slot list, so the slot update sees the
                // remaining items.
                if (destroyAfterRemoval)
                {
                    GameObject.Destroy(attacher.gameObject);
                }
            }
        }

        /// <summary>
        /// Sort key for UpdateSlotItems. A higher Priority value sorts later and wins.
        /// </summary>
        private static Func<AvatarItemAttacher, int> reOrderHelper = (x) => x.Config.Priority;
        /// <summary>
        /// Update which items are enabled for reorder to account for priority.
        /// </summary>
        private void UpdateSlotItems(AttacherItemSlot slot)
        {
            // Destroyed attachers are dropped before ordering.
            m_AttachedItems[slot].RemoveAll(removeNullItem);

            // FULL_BODY items are never toggled, so all of them keep their current active state.
            if (slot != AttacherItemSlot.FULL_BODY)
            {
                AvatarItemAttacher active = null;
                var list = m_AttachedItems[slot].OrderBy(reOrderHelper).ToList();

                for (int i = 0; i < list.Count; i++)
                {
                    AvatarItemAttacher attacher = list[i];
                    // Only the last item after sorting stays active. Priorities [3, 1, 2] sort to
                    // [1, 2, 3], so the item with 3 shows. OrderBy is stable, so among equal
                    // priorities the one added last shows.
                    attacher.gameObject.SetActive(i == list.Count - 1);
                    if (i == list.Count - 1)
                    {
                        active = attacher;
                    }
                }

                // With an empty hat slot, active stays null and null is passed to the view.
                if (slot == AttacherItemSlot.HAT && AvatarView != null)
                {
                    AvatarView.SetHatParameters(active);
                }
            }
        }

        //Reset the player to initial step
        public virtual void Reset()
        {
            // Flags are written directly, so unlike the IsAlive setter this does not notify the
            // player manager.
            m_IsActive = true;
            m_IsAlive = true;
            m_MoonshinedCount = 0;
            if (m_PlayerMovementController != null)
            {
                //Reset input
                m_PlayerMovementController.SetMovement(new GyroAxisMessage() { gravityX = 0, gravityY = 0 });
            }
        }

        //Disable player movement
        public virtual void DisableMovement()
        {
            if (m_PlayerMovementController != null)
            {
                m_PlayerMovementController.SetActive(false);
            }
            if (cachedRigidbody != null)
            {
                // Velocities are zeroed before going kinematic, so no motion is carried over when
                // EnableMovement turns physics back on.
                cachedRigidbody.velocity = Vector3.zero;
                cachedRigidbody.angularVelocity = Vector3.zero;

                cachedRigidbody.isKinematic = true;
            }
        }

        //Enable player movement
        public virtual void EnableMovement()
        {
            if (m_PlayerMovementController != null)
            {
                m_PlayerMovementController.SetActive(true);
            }
            if (cachedRigidbody != null)
            {
                cachedRigidbody.isKinematic = false;
            }
        }

        protected void SetBlinkRoot(GameObject blinkRoot)
        {
            if (blinkRoot != null)
            {
                // A null root is ignored, and the current root stays.
                m_BlinkRoot = blinkRoot;
            }
        }

        protected void StartBlinking(float duration)
        {
            // Without a blink effect or a root, this does nothing.
            if (m_BlinkEffect != null && m_BlinkRoot != null)
            {
                m_BlinkEffect.StartBlinking(m_BlinkRoot, duration);
            }
        }

        protected bool IsBlinking()
        {
            if (m_BlinkEffect != null)
            {
                return m_BlinkEffect.IsBlinking();
            }

            return false;
        }

        protected void StopBlinking()
        {
            if (m_BlinkEffect != null)
            {
                m_BlinkEffect.StopBlinking();
            }
        }

        protected void InitialiseFloorIndicator()
        {

            if (m_FloorIndicator == null)
            {
                // The prefab is chosen by the projected flag alone.
                GameObject floorIndicatorGo = Instantiate(b_UseProjectedFloorIndicator ? m_ProjectedFloorIndicatorPrefab : m_FloorIndicatorPrefab);
                if (m_VisualParent != null)
                {
                    // The indicator copies the player's rotation. The plain one is tipped 90
                    // degrees about its own X axis. SetParent keeps the world pose. With no visual
                    // parent, the indicator stays a root object.
                    floorIndicatorGo.transform.rotation = transform.rotation;
                    if (!b_UseProjectedFloorIndicator)
                    {
                        floorIndicatorGo.transform.Rotate(Vector3.right, 90, Space.Self);
                    }
                    floorIndicatorGo.transform.SetParent(m_VisualParent);
                }
                m_FloorIndicator = floorIndicatorGo.GetComponent<BaseFloorIndicator>();

                // The player ID is only set by Initialize, so an indicator built earlier through
                // the getter is never bound to the player.
                if (m_PlayerID != -1)
                {
                    m_FloorIndicator.SetPlayer(PlayerData, transform);
                }
                else
                {
                    D.CoreWarning("Floor indicator player ID not set.", null);
                }

                // Only the flag decides visibility, so an indicator built through the getter with
                // the flag off stays hidden.
                m_FloorIndicator.cachedGameObject.SetActive(b_UseAnyFloorIndicator);
            }
        }

        protected void InitializeAimingArrow()
        {
            if (m_AimingArrow == null)
            {
                var arrowGO = Instantiate(m_AimingArrowPrefab);
                if (m_VisualParent != null)
                {
                    arrowGO.transform.rotation = transform.rotation;
                    arrowGO.transform.SetParent(m_VisualParent);
                }
                m_AimingArrow = arrowGO.GetComponent<GenericAimingArrow>();

                if (PlayerID != -1)
                {
                    m_AimingArrow.SetPlayer(PlayerData, cachedTransform);
                }
                else
                {
                    D.GameWarning("Aiming arroAiming arrow set.", null);
                }

                m_AimingArrow.EnableArrow(true);
                // The arrow is enabled with a minimum scale of 0 and only then made visible by the
                // flag.
                m_AimingArrow.MinScale = 0f;
                m_AimingArrow.cachedGameObject.SetActive(b_UseAnyArrowIndicator);
            }
        }


        public void UpdateAimingArrowGeneral()
        {
            // Called from Update each frame. Subclasses do the actual work in UpdateAimingArrow.
            if (b_UseAnyArrowIndicator && m_AimingArrow != null)
            {
                UpdateAimingArrow();
            }
        }

        protected virtual void UpdateAimingArrow() { }

        /// <summary>
        /// Counts the pickup and adds the configured coin value. The trigger path in OnTriggerEnter
        /// adds 1 on its own instead.
        /// </summary>
        public virtual void PickedUpCoin()
        {
            AddToStat(PlayerStatisticsType.COINS_COLLECTED_COUNT, 1);
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_PICKUPCOIN, AvatarInfo.AvatarID);

            int coinsAdded = FranticsSettings.FlowConfig.CoinPickupValue;
            PlayerData.CoinsCount += coinsAdded;
        }

        public virtual void AddToStat(PlayerStatisticsType type, float addition)
        {
            PlayerData.Statistics.AddToStat(type, addition);
        }

        public virtual void AddToEnemyStat(string enemy, float addition)
        {
            // Values aimed at the player's own guid are ignored.
            if (enemy != PlayerData.Guid)
                PlayerData.Statistics.AddEnemyValue(enemy, addition);
        }

        public virtual void AddToSabotagedStat(string enemy, float addition)
        {
            if (enemy != PlayerData.Guid)
                PlayerData.Statistics.AddSabotageValue(enemy, addition);
        }

        /// <summary>
        /// Must be started as a coroutine by the caller. It turns physics kinematic and disables
        /// the collider, and neither is restored here.
        /// </summary>
        public IEnumerator DelayedCatapult(Transform target, Vector3 offset, GameObject explosionPrefab, float explosionTime, float delay = 2f)
        {
            yield return new WaitForSeconds(delay);

            if (cachedRigidbody != null)
            {
                cachedRigidbody.isKinematic = true;
            }

            var col = GetComponent<Collider>();

            if (col != null)
            {
                col.enabled = false;
            }

            AvatarView.ResetAnimationTrigger("Win");

            transform.LookAt(target);

            Vector3 targetPos = target.position + offset;
            Vector3 direction = transform.forward;

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_JUMP, AvatarInfo.AvatarID, true);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_BOING);

            AvatarView.SetParameter("RandomOffset", UnityEngine.Random.value);
            AvatarView.TriggerAnimation("Catapulted");

            KNEvents.Instance.Raise(new AuctionSpring.AuctionActivateSpring() { PlayerID = PlayerID, Position = transform.position });

            float jumpDuration = 0.55f;

            float animStart = 0.3f;

            // A DOTween jump to the target plus offset: height 2.15, one hop, 0.55 seconds.
            transform.DOJump(targetPos, 2.15f, 1, jumpDuration);

            yield return new WaitForSeconds(animStart);

            AvatarView.TriggerAnimation("Pillar");

            // Timing: Pillar fires at 0.3 s, then this waits 0.55 - 0.3 - 0.1 = 0.15 s, so the
            // explosion and hit sounds land at 0.45 s, 0.1 s before the jump ends.
            yield return new WaitForSeconds(jumpDuration - animStart - 0.1f);

            if (explosionPrefab != null)
            {
                GameObject explosion = Instantiate(explosionPrefab);
                // The explosion is placed at the target itself, without the offset, and removed
                // after explosionTime.
                explosion.transform.position = target.transform.position;
                Destroy(explosion, explosionTime);
            }

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_HURT, AvatarInfo.AvatarID, true);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_HIT);

            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE, AvatarInfo.AvatarID, true);
        }

        public void RotateToCamera(float duration = 0.5f)
        {
            var targetPos = SceneContext.CameraController.ModularCamera.transform.position;
            var constraint = AxisConstraint.None;

            // Each rotation axis frozen on the rigidbody is added as a flag to the constraint
            // passed to DOLookAt. For example, FreezeRotationX and FreezeRotationZ give X | Z.
            if ((cachedRigidbody.constraints & RigidbodyConstraints.FreezeRotationX) != 0)
            {
                constraint = constraint | AxisConstraint.X;
            }

            if ((cachedRigidbody.constraints & RigidbodyConstraints.FreezeRotationY) != 0)
            {
                constraint = constraint | AxisConstraint.Y;
            }

            if ((cachedRigidbody.constraints & RigidbodyConstraints.FreezeRotationZ) != 0)
            {
                constraint = constraint | AxisConstraint.Z;
            }

            cachedTransform.DOLookAt(targetPos, duration, constraint);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Coins are recognised by their object name. Each one adds exactly 1 coin, plays the
            // pickup effects and is destroyed.
            if (other.gameObject.name.Contains("FoxFavoriteCoin"))
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_COIN_COLLECTED);
                ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_DIR_COINPICKUP, other.transform.position, Vector3.up, -1f, false, null, false);

                PlayerData.CoinsCount += 1;

                Destroy(other.gameObject);
            }
        }
    }
}
