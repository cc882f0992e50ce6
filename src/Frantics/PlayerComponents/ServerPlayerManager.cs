/*
 * Keeps the server-side roster of players for a scene. It turns network player data into client
 * sync states and instantiated ServerPlayer objects, keeps them in a guid dictionary plus an
 * ordered list, and places them at spawn points. Initialise prepares the client states;
 * InitialiseGame then subscribes to network joins and disconnects and, unless players are added on
 * connect, creates every player. Dropouts and reconnects hand a player to or from an AI child
 * object instead of always destroying it. It also drives the gyro calibration wait, sabotage picks
 * and cooldowns, and round results, and routes per-player gyro and button input to listeners
 * registered by guid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Frantics.UI;

using Frantics.Core;
using GalvoNor;
using GalvoNor.AI;

using Frantics.Avatars;
using Frantics.Boosts;
using Frantics.UIClient;
using Frantics.UIServer;
using Frantics.Sabotages;

namespace Frantics.PlayerComponents
{
    /// <summary>
    /// Players live in two collections kept in step by AddPlayer and DestroyPlayer. m_Players finds
    /// a player by guid, and m_OrderedPlayers keeps insertion order for iteration and for anything
    /// index-based.
    /// </summary>
    public class ServerPlayerManager : BaseGameObject, ISceneContextInjector
    {
        public ServerSceneContext SceneContext { get; set; }

        [SerializeField, Tooltip("Defines when ServerPlayers are instantiated. true means ServerPlayers are created when connecting. false causes ServerPlayers to be created when game starts")]
        protected bool m_CanAddPlayers;
        [SerializeField]
        private GameObject m_PlayerPrefab;
        [SerializeField]
        private GameObject m_NPCPrefab;
        /// <summary>
        /// When set, players are first parked at displacement positions and then placed at points
        /// handed out by this manager; when null, spawning leaves players where they are.
        /// </summary>
        [SerializeField]
        protected SpawnManager m_PlayerSpawnManager;

        public delegate void PlayerEvent(ServerPlayer player);
        public delegate void PlayerGyroscopeEvent(GyroAxisMessage axis);
        public delegate void PlayerButtonUpEvent(float duration, byte ButtonID);
        public delegate void PlayerButtonDownEvent(byte ButtonID);

        /// <summary>
        /// Invoked at the very end of AddPlayer, after the player is initialised, registered in
        /// both collections and given AI if needed.
        /// </summary>
        public PlayerEvent OnPlayerAdded;
        /// <summary>
        /// Invoked after the player has been removed from both collections and Destroy was called
        /// on it. Unity destroys the object only after the current frame, so handlers can still
        /// read it.
        /// </summary>
        public PlayerEvent OnPlayerRemoved;

        /// <summary>
        /// Input listeners are stored per player guid as multicast delegates, so several handlers
        /// can listen to one player's gyro or buttons without hearing other players.
        /// </summary>
        private Dictionary<string, PlayerGyroscopeEvent> m_OnPlayerGyroscopeEvent = new Dictionary<string, PlayerGyroscopeEvent>();
        private Dictionary<string, PlayerButtonUpEvent> m_OnPlayerButtonUpEvent = new Dictionary<string, PlayerButtonUpEvent>();
        private Dictionary<string, PlayerButtonDownEvent> m_OnPlayerButtonDownEvent = new Dictionary<string, PlayerButtonDownEvent>();

        [SerializeField]
        protected bool m_InitialiseOnStart = true;

        public SpawnManager PlayerSpawnManager
        {
            get { return m_PlayerSpawnManager; }
            set { m_PlayerSpawnManager = value; }
        }

        /// <summary>
        /// Keyed by guid. AddPlayer returns early for a guid that is already present, so a guid
        /// never maps to two players.
        /// </summary>
        private Dictionary<string, ServerPlayer> m_Players = new Dictionary<string, ServerPlayer>();
        private List<ServerPlayer> m_OrderedPlayers = new List<ServerPlayer>();
        protected ServersideClientStateManager ClientStatesManager { get { return m_ClientStatesManager; } }
        public List<ServerPlayer> Players { get { return m_OrderedPlayers; } }
        /// <summary>
        /// Builds a new filtered list on each call, so callers can change it freely, but it does
        /// not track later deaths.
        /// </summary>
        public List<ServerPlayer> AlivePlayers { get { return m_OrderedPlayers.Where(p => p.IsAlive).ToList(); } }
        public List<ServerPlayer> NonAIPlayers { get { return m_OrderedPlayers.Where(p => !p.PlayerData.IsControlledByAI).ToList(); } }

        private bool SupportsAI
        {
            // AI takeover is possible only when an NPC prefab is assigned. Initialise also drops
            // AI player data without one.
            get { return m_NPCPrefab != null; }
        }

        public int PlayerCount { get { return m_Players.Count; } }
        public int IngamePlayerDatasCount { get { return MyNetworkManager.Instance.GetIngamePlayers().Count; } }

        /// <summary>
        /// Set by Initialise. Update keeps raising an error each frame while this stays false and
        /// m_InitialiseOnStart is set.
        /// </summary>
        private bool b_Initialised = false;

        /// <summary>
        /// Players still expected to report a finished calibration. BeginWaitForGyroCalibration
        /// fills it, completion events empty it, and the wait ends when it is empty.
        /// </summary>
        private List<ServerPlayer> m_UncalibratedPlayers = new List<ServerPlayer>();

        private ServersideClientStateManager m_ClientStatesManager;

        // When playing calibration intro all other playres must have a different UI state so that they can watch calibration anim. This variable is to restore the proper UI state afterwards
        private System.Enum m_PreCalibrationUIState;

        private bool m_ShowingCalibrationHint;

        /// <summary>
        /// True from BeginWaitForGyroCalibration until EndWaitForGyroCalibration;
        /// IsAllPlayersCalibrated reports its inverse.
        /// </summary>
        private bool m_CalibrationInProgress = false;

        /// <summary>
        /// Casts every player to T, so every player must be a T; a player of another type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public void ForEach<T>(System.Action<T> action) where T : ServerPlayer
        {
            for (int p = 0; p < m_OrderedPlayers.Count; p++)
            {
                action((T)m_OrderedPlayers[p]);
            }
        }

        protected T GetClientState<T>(string guid) where T : BaseClientState
        {
            return m_ClientStatesManager.GetState<T>(guid);
        }

        protected Dictionary<string, T> GetClientStates<T>() where T : BaseClientState
        {
            return m_ClientStatesManager.GetAllStates<T>();
        }

        protected void ForAllClientStates<T>(System.Action<T> action) where T : BaseClientState
        {
            m_ClientStatesManager.UpdateAllClients(action);
        }

        public void UpdateAllClientStatesUI(System.Enum newUIState)
        {
            m_ClientStatesManager.UpdateAllClientStatesUI(newUIState);
        }

        public void UpdateClientState(string guid, System.Enum newUIState)
        {
            m_ClientStatesManager.UpdateClientState(guid, newUIState);
        }

        /// <summary>
        /// Hook for subclasses to reorder player data. The base keeps the given order. The result
        /// decides both the order of state creation in Initialise and the order of spawn-point
        /// assignment in ResetPlayers.
        /// </summary>
        protected virtual List<PlayerData> GetOrderedPlayerData(List<PlayerData> data)
        {
            return data;
        }

        /// <summary>
        /// Creates the per-client state component before injection runs and registers the event
        /// listeners that OnDestroy removes again.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_ClientStatesManager = gameObject.AddComponent<ServersideClientStateManager>();

            this.Inject(gameObject);

            KNEvents.Instance.AddListener<SabotagePlayerChoiceMessageEvent>(OnSabotagePicked);
            KNEvents.Instance.AddListener<SabotageCooldownCompleteEvent>(OnSabotageCooldownComplete);
            KNEvents.Instance.AddListener<GyroCalibrationCompleteEvent>(OnGyroCalibrationComplete);
            KNEvents.Instance.AddListener<RequestGyroCalibrationEvent>(OnRequestGyroCalibration);
            KNEvents.Instance.AddListener<OnPlayerDeadEvent>(OnPlayerDied);
        }

        /// <summary>
        /// Initialise runs before the loop, so its destroy-and-recreate pass does not undo the
        /// players restored here.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (m_InitialiseOnStart)
            {
                Initialise();
            }

            // Every player the network manager reports goes through the same add-or-restore path
            // used for live joins, so players already connected before this scene existed get
            // states, or players, too.
            List<PlayerData> allPlayers = MyNetworkManager.Instance.GetPlayers(true, false);

            foreach (PlayerData player in allPlayers)
            {
                AddOrRestorePlayer(player.Guid);
            }
        }

        protected virtual void Update()
        {
            if (!b_Initialised && m_InitialiseOnStart)
            {
                D.CoreError("Player manager not initialised.", null);
            }
        }

        /// <summary>
        /// The network callbacks were added in InitialiseGame. They are removed only while the
        /// network manager still exists, since it may already be gone at teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (MyNetworkManager.Instance != null)
            {
                MyNetworkManager.Instance.OnPlayerAdded -= AddOrRestorePlayer;
                MyNetworkManager.Instance.OnPlayerDisconnected -= RemovePlayer;
            }

            KNEvents.Instance.RemoveListener<SabotagePlayerChoiceMessageEvent>(OnSabotagePicked);
            KNEvents.Instance.RemoveListener<SabotageCooldownCompleteEvent>(OnSabotageCooldownComplete);
            KNEvents.Instance.RemoveListener<GyroCalibrationCompleteEvent>(OnGyroCalibrationComplete);
            KNEvents.Instance.RemoveListener<RequestGyroCalibrationEvent>(OnRequestGyroCalibration);
            KNEvents.Instance.RemoveListener<OnPlayerDeadEvent>(OnPlayerDied);
            KNEvents.Instance.RemoveListener<GameplayEndIntroToGameEvent>(OnGameIntroEnd);
        }

        protected virtual void OnPlayerDied(OnPlayerDeadEvent e)
        {
            StartCoroutine(PlaySabotageAnimationDelayed());
        }

        /// <summary>
        /// Waits to the end of the frame, so the alive count and sabotage conditions are read after
        /// the rest of that frame's work. The animation then plays only in the tutorial with
        /// sabotage allowed and at least two players alive.
        /// </summary>
        private IEnumerator PlaySabotageAnimationDelayed()
        {
            yield return new WaitForEndOfFrame();

            if (SceneContext.Config.IsTutorial && 
                SceneContext.GameState.CanSabotageInRound && 
                AlivePlayers.Count > 1 && 
                (SceneContext.GameState.CanShowSabotage()))
            {
                StartCoroutine(SceneContext.Tutorial.PlaySabotageAnimation());
            }
        }

        /// <summary>
        /// Destroys any existing players and creates fresh client states for the in-game player
        /// data. It does not create ServerPlayer objects; that happens later in InitialiseGame or
        /// in AddOrRestorePlayer.
        /// </summary>
        public virtual void Initialise()
        {
            D.CoreLog("Initialise", null);
            b_Initialised = true;

            // DestroyPlayer removes from m_OrderedPlayers, so iterating a copy avoids changing the
            // list while looping over it.
            List<ServerPlayer> serverPlayersCopyList = new List<ServerPlayer>(m_OrderedPlayers);
            foreach (ServerPlayer player in serverPlayersCopyList)
            {
                DestroyPlayer(player);
            }

            List<PlayerData> ingamePlayerDatas = MyNetworkManager.Instance.GetIngamePlayers();

            if (!SupportsAI)
            {
                ingamePlayerDatas = ingamePlayerDatas.Where(p => !p.IsAI).ToList();
            }

            List<PlayerData> orderedPlayers = GetOrderedPlayerData(ingamePlayerDatas);

            foreach (PlayerData player in orderedPlayers)
            {
                AddPlayerState(player);
            }

            if (m_PlayerSpawnManager != null)
            {
                // The spawn manager is told the player count (after AI filtering) before any
                // player is placed.
                m_PlayerSpawnManager.Init(orderedPlayers.Count);
            }

            OnPlayersInitialized();

            // Subscribers get the live m_OrderedPlayers instance, not a copy, so players added
            // later appear in the list they hold.
            KNEvents.Instance.Raise(new PlayersInitializedEvent() { Players = m_OrderedPlayers });

            // This listener is added here rather than in Awake, so OnGameIntroEnd runs only after
            // initialisation.
            KNEvents.Instance.AddListener<GameplayEndIntroToGameEvent>(OnGameIntroEnd);
        }

        /// <summary>
        /// Tears down all players and rebuilds one for every in-game player data entry. Unlike
        /// Initialise it creates the players themselves, each placed through AddPlayer(guid), and
        /// it does not filter out AI data.
        /// </summary>
        public virtual void ReInitializePlayers()
        {
            int originalPlayers = m_OrderedPlayers.Count;

            List<ServerPlayer> serverPlayersCopyList = new List<ServerPlayer>(m_OrderedPlayers);
            foreach (ServerPlayer player in serverPlayersCopyList)
            {
                DestroyPlayer(player);
            }

            // Raised after the teardown, so subscribers receive the now-empty live list, which
            // fills again as the players below are added.
            KNEvents.Instance.Raise(new PlayersInitializedEvent() { Players = m_OrderedPlayers});

            List<PlayerData> ingamePlayerDatas = MyNetworkManager.Instance.GetIngamePlayers();

            D.CoreLog("Players Reinitialized: " + ingamePlayerDatas.Count + "/" + originalPlayers, null);

            foreach (PlayerData player in ingamePlayerDatas)
            {
                D.CoreLog("ReInitializing player: " + player.ToString(), null);
                AddPlayer(player.Guid);
            }

            OnPlayersCreated();

            ResetPlayers();

            D.CoreLog("ReInitializing player finished", null);


            // The widget refresh waits until the end of the frame.
            StartCoroutine(RefreshWidgetsDelayed());
        }


        private IEnumerator RefreshWidgetsDelayed()
        {
            yield return new WaitForEndOfFrame();

            SceneContext.ServerUI.RefreshPlayersWidgets(false, false, true);
        }

        /// <summary>
        /// Call after Initialise. It subscribes to network joins and disconnects, and when players
        /// are not added on connect it creates them all here.
        /// </summary>
        public void InitialiseGame()
        {
            MyNetworkManager.Instance.OnPlayerAdded += AddOrRestorePlayer;
            MyNetworkManager.Instance.OnPlayerDisconnected += RemovePlayer;

            if (!m_CanAddPlayers)
            {
                List<PlayerData> ingamePlayerDatas = MyNetworkManager.Instance.GetIngamePlayers();

                if (m_PlayerSpawnManager != null)
                {
                    // The spawn manager must be initialised before the loop, because
                    // AddPlayer(guid) passes setPosition true and so asks for a spawn point for
                    // each new player.
                    m_PlayerSpawnManager.Init(ingamePlayerDatas.Count);
                }

                foreach (PlayerData player in ingamePlayerDatas)
                {
                    AddPlayer(player.Guid);
                }

                OnPlayersCreated();

                // ResetPlayers then places everyone again, in GetOrderedPlayerData order.
                ResetPlayers();
            }

            RefreshPlayers();
        }

        /// <summary>
        /// Pushes a full state to every player's client before refreshing the avatar widgets.
        /// </summary>
        protected virtual void RefreshPlayers()
        {
            for (int i = 0; i < PlayerCount; i++)
            {
                SceneContext.GenericServersideClientStateManager.SendFullState(Players[i].Guid);
            }

            SceneContext.ServerUI.RefreshPlayersWidgets(false, true, true);
        }

        private void OnRequestGyroCalibration(RequestGyroCalibrationEvent e)
        {
            BeginWaitForGyroCalibration(false, e.CalibrationDuringTutorial);
        }

        /// <summary>
        /// Starts the calibration wait: movement is disabled, the avatar panel switches to the
        /// score table, every player's widget waits for ready, and each client UI goes to
        /// CALIBRATE. The wait ends when every player has reported completion or when
        /// EndWaitForGyroCalibration is called directly.
        /// </summary>
        public void BeginWaitForGyroCalibration(bool showHint = true, bool fromTutorial = false)
        {
            OnStartGyroCalibration();

            SceneContext.ServerUI.AvatarPanelVisible = true;
            SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.SCORE_TABLE);

            m_CalibrationInProgress = true;

            // A fresh copy of Players, so removing calibrated players does not touch the roster.
            m_UncalibratedPlayers = new List<ServerPlayer>(Players);
            for (int i = 0; i < PlayerCount; i++)
            {
                ServerPlayer p = Players[i];
                PlayerAvatarWidget widget = p.AvatarWidget;
                widget.IsWaitingForReady = true;

                if (i == 0)
                {
                    // Only the first player's UI state is saved, and EndWaitForGyroCalibration
                    // later restores that one value to every player.
                    m_PreCalibrationUIState = p.BaseClientState.UIState;
                }

                p.BaseClientState.UIState = UIClientStates.CALIBRATE;
            }

            m_ShowingCalibrationHint = showHint;
            if (m_ShowingCalibrationHint)
            {
                // The hint is kept on screen with a very long time and is hidden explicitly by
                // EndWaitForGyroCalibration, which checks m_ShowingCalibrationHint.
                KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent()
                {
                    m_setup = new HintSetup()
                    {
                        hintText = "GEN_Gyro_HoldNeutralTip".NapLocalized(),
                        hintPosition = HintSetup.HintPosition.TOP_CENTER,
                        stayOnScreenTime = 9999f,
                        blurEnabled = false
                    }
                });
            }
        }

        protected virtual void OnStartGyroCalibration()
        {
            for (int i = 0; i < PlayerCount; i++)
            {
                Players[i].DisableMovement();
            }
        }

        /// <summary>
        /// An unknown guid does not shrink the list, but it still triggers the completion check. An
        /// event arriving with no wait running finds the list already empty and completes at once.
        /// </summary>
        private void OnGyroCalibrationComplete(GyroCalibrationCompleteEvent e)
        {
            ServerPlayer serverPlayer = GetPlayerFromGuid(e.PlayerGuid);

            if (serverPlayer != null)
            {
                m_UncalibratedPlayers.Remove(serverPlayer);
                serverPlayer.AvatarWidget.IsWaitingForReady = false;
            }

            if (m_UncalibratedPlayers.Count == 0)
            {
                // Unless the current mode recalibrates on every round intro, this handler
                // unsubscribes itself after the first full calibration, so later completion events
                // are ignored.
                if (!SceneContext.GameRules.GetWinningCondition(SceneContext.Config.Mode).CalibrateGyroOnIntroToEveryRound)
                {
                    KNEvents.Instance.RemoveListener<GyroCalibrationCompleteEvent>(OnGyroCalibrationComplete);
                }
                StartCoroutine(CompletePlayersGyroCalibration());
            }
        }

        /// <summary>
        /// After a one-second pause, the UI is restored before AllPlayersGyroCalibratedEvent is
        /// raised.
        /// </summary>
        private IEnumerator CompletePlayersGyroCalibration()
        {
            yield return new WaitForPlatypusRealtime(1f);

            EndWaitForGyroCalibration();

            KNEvents.Instance.Raise(new AllPlayersGyroCalibratedEvent());
        }

        /// <summary>
        /// Clears the pending list first, so completion events arriving afterwards find it empty.
        /// </summary>
        public void EndWaitForGyroCalibration()
        {
            m_UncalibratedPlayers = new List<ServerPlayer>();

            if (SceneContext.Config.IsTutorial) {
                if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.PRACTICE) {
                    SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);
                }
            }

            foreach (ServerPlayer p in Players)
            {
                p.AvatarWidget.Mode = DisplayMode.ScoreNumberSide;
                p.AvatarWidget.IsWaitingForReady = false;
            }

            if (m_ShowingCalibrationHint)
            {
                KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
            }

            // Every player gets back the UI state saved from the first player when the wait began.
            for (int i = 0; i < PlayerCount; i++)
            {
                Players[i].BaseClientState.UIState = m_PreCalibrationUIState;
            }

            m_CalibrationInProgress = false;

            // Movement comes back last, after the UI and flags are restored.
            OnEndGyroCalibration();
        }

        protected virtual void OnEndGyroCalibration()
        {
            for (int i = 0; i < PlayerCount; i++)
            {
                Players[i].EnableMovement();
            }
        }

        public bool IsAllPlayersCalibrated()
        {
            return !m_CalibrationInProgress;
        }

        protected virtual void OnGameIntroEnd(GameplayEndIntroToGameEvent e)
        {
            UpdateAllPlayers<ServerPlayer>(p => {
                p.BaseClientState.PlayerDataPanelEnabled = true;
            });
        }

        /// <summary>
        /// Toggles an AI child under the player. With useAI true an AI is added only if none
        /// exists; with false an existing one is destroyed. The announcement shows only when this
        /// scene's level is the active game's level, and it does nothing without an NPC prefab or
        /// without both data and player.
        /// </summary>
        private void SetControlledByAI(string guid, bool useAI)
        {
            D.CoreLog("SetControlledByAI - guid: " + guid + ", useAI: " + useAI + ", activeGame levelname: " + FlowManager.Instance.GetActiveGame().levelName + ", this.GetType().ToString(): " + this.GetType().ToString(), null);

            if (m_NPCPrefab == null){
                D.CoreLog("Can't set AI without prefab!", null);
                return;
            }

            PlayerData data = GetDataForPlayer(guid);
            ServerPlayer serverPlayer = GetPlayerFromGuid(guid);
            if (serverPlayer == null || data == null) {
                return;
            }
            // AddAIToPlayer makes the AI a child of the player's transform, which is why it is
            // searched for among the children.
            BaseAI ai = serverPlayer.GetComponentInChildren<BaseAI>();

            if (useAI)
            {
                if (ai == null)
                {
                    AddAIToPlayer(serverPlayer);

                    D.CoreLog("AI took over " + serverPlayer + ", avatar: " + serverPlayer.AvatarInfo.name, null);

                    if (SceneContext.LevelName == FlowManager.Instance.GetActiveGame().levelName)
                    {
                        string announcement = "GEN_CONNECTION_AI_TAKEN_OVER".NapLocalized(UIServerHelper.GetFormattedPlayerName(serverPlayer.PlayerData));
                        UIServerAnnouncement.Instance.PushAnnouncement(new ServerAnnouncementSetup(announcement, guid, true, 2.5f));
                    }
                }
            }
            else if (ai != null)
            {
                Destroy(ai.gameObject);
                // The player's AI reference is cleared along with the object, so the player does
                // not keep a link to the destroyed AI.
                serverPlayer.AI = null;

                D.CoreLog("AI removed from " + serverPlayer + ", avatar: " + serverPlayer.AvatarInfo.name, null);

                if (SceneContext.LevelName == FlowManager.Instance.GetActiveGame().levelName)
                {
                    string announcement = "GEN_CONNECTION_RECONNECTED".NapLocalized(UIServerHelper.GetFormattedPlayerName(serverPlayer.PlayerData));
                    UIServerAnnouncement.Instance.PushAnnouncement(new ServerAnnouncementSetup(announcement, guid, false, 2.5f));
                }

            }
        }

        /// <summary>
        /// While sign-in is disabled, a disconnecting player is kept and handed to AI. Otherwise
        /// the player's client state and object are removed, and OnPlayerRemoved fires, but only
        /// for a guid that has a player.
        /// </summary>
        protected virtual void RemovePlayer(string guid)
        {
            D.CoreLog("RemovePlayer - guid: " + guid + ", m_CanAddPlayers: " + m_CanAddPlayers + ", this: " + this, gameObject);

            if (!MyNetworkManager.Instance.SignInPlayersEnabled)
            {
                SetControlledByAI(guid, true);
                return;
            }

            if (m_Players.ContainsKey(guid))
            {
                // The state is removed before the player is destroyed; DestroyPlayer itself leaves
                // client states alone.
                RemovePlayerState(guid);

                ServerPlayer p = m_Players[guid];
                DestroyPlayer(p);

                if (OnPlayerRemoved != null)
                {
                    OnPlayerRemoved.Invoke(p);
                }
            }
        }

        /// <summary>
        /// Releases the player's avatar claim, then sends the remaining claimed avatar ids to every
        /// client and resets their customised flag.
        /// </summary>
        protected void MakeAvatarAvailableAgain(ServerPlayer player)
        {
            MyNetworkManager.Instance.CleanPlayerAvatar(player.Guid);

            byte[] claimedAvatars = MyNetworkManager.Instance.ClaimedActiveAvatars;

            D.CoreLog("Claimed animals: " + string.Join(",", claimedAvatars.Select(id => string.Empty + id).ToArray()), null);

            ClientStatesManager.UpdateAllClients<BaseClientState>(s => {
                s.ClaimedAvatars = claimedAvatars;
                s.HasCustomized = false;
            });
        }

        /// <summary>
        /// Removes the player from both collections, destroys its object and its UI widget. The
        /// client state stays unless the caller removes it, as RemovePlayer does.
        /// </summary>
        public virtual void DestroyPlayer(ServerPlayer player)
        {
            D.CoreLog("DestroyPlayer - guid: " + player.Guid, null);

            m_Players.Remove(player.Guid);
            m_OrderedPlayers.Remove(player);
            Destroy(player.gameObject);

            SceneContext.ServerUI.DestroyWidget(player.PlayerData);
        }

        public PlayerData GetDataForPlayer(string guid)
        {
            return MyNetworkManager.Instance.GetPlayerData(guid);
        }

        private bool HasPlayer (string guid)
        {
            return m_Players.ContainsKey(guid);
        }

        /// <summary>
        /// Reached on scene start and on each network join. A guid that already has a client state
        /// is treated as a reconnect: human players get AI on or off by their disconnected flag and
        /// receive a full state. A new guid gets a fresh state. The player object is created here
        /// only when players are added on connect.
        /// </summary>
        private void AddOrRestorePlayer(string guid)
        {
            // Reads the player data before the null check below can run, so the guid must be known
            // to the network manager.
            D.CoreLog("Calling add or restore! - guid: " + guid + ", m_CanAddPlayers: " + m_CanAddPlayers + ", HasPlayer?: " + HasPlayer(guid) + ", isDisconnected: " + GetDataForPlayer(guid).IsDisconnected + ", this: " + this, gameObject);

            PlayerData playerData = GetDataForPlayer(guid);

            if (m_ClientStatesManager.HasState(guid))
            {
                if (!playerData.IsAI)
                {
                    SetControlledByAI(guid, playerData.IsDisconnected);
                }

                SceneContext.GenericServersideClientStateManager.SendFullState(guid);
            }
            else
            {
                AddPlayerState(playerData);
                OnRestorePlayerState(guid);

            }

            AddedOrRestoredPlayer(guid);
            SceneContext.ServerUI.RefreshPlayersWidgets(true, false, true);

            if (!HasPlayer(guid) && m_CanAddPlayers)
            {
                AddPlayer(guid);
            }
        }

        protected virtual void AddedOrRestoredPlayer(string guid) {
            
        }

        /// <summary>
        /// Players created through this overload are always placed at a spawn point.
        /// </summary>
        public virtual void AddPlayer(string guid)
        {
            AddPlayer(GetDataForPlayer(guid), true);
        }

        protected virtual void OnRestorePlayerState(string guid)
        {
            D.CoreLog("OnRestorePlayerState - guid: " + guid + ", IsGameStarted: " + SceneContext.GameState.IsGameStarted + ", RequiresReadyToStart: " + SceneContext.Config.Minigame.RequiresReadyToStart + ", SignInPlayersEnabled: " + MyNetworkManager.Instance.SignInPlayersEnabled, null);
        }

        protected virtual void InitializePlayer(ServerPlayer player, int playerIndex, PlayerData data, BaseClientState clientState=null)
        {
            player.CreateAvatarAndInitialize(playerIndex, data.AvatarId, data.Guid, SceneContext.ServerUI.AvatarsPanel, clientState);
        }

        /// <summary>
        /// Parks a player far from the scene, each index 100 units apart on x: index 2 gives (1200,
        /// 1000, 1000). It is used only when a spawn manager exists.
        /// </summary>
        private Vector3 DisplacementPositionForPlayer(int playerIndex)
        {
            return new Vector3(1000 + 100 * playerIndex, 1000, 1000);
        }

        /// <summary>
        /// The template state comes from the player prefab's ServerPlayer, seeded with the coin and
        /// crown counts from the network data.
        /// </summary>
        protected void AddPlayerState(PlayerData playerData) {
            BaseClientState state = m_PlayerPrefab.GetComponent<ServerPlayer>().CreateSyncState();

            state.CoinsCount = playerData.CoinsCount;
            state.CrownsCount = playerData.CrownsCount;

            SceneContext.GenericServersideClientStateManager.AddState(playerData.Guid, state);
        }

        protected virtual void RemovePlayerState(string playerGuid) {
            SceneContext.GenericServersideClientStateManager.RemoveState(playerGuid);
        }

        /// <summary>
        /// Does nothing for a guid already present. Otherwise it creates the player, picks its
        /// index, registers it, makes sure a client state exists, initialises it, and broadcasts
        /// the new player order to every client. It then spawns it if asked and attaches AI for AI
        /// or disconnected players when a prefab exists.
        /// </summary>
        protected void AddPlayer(PlayerData playerData, bool setPosition=false)
        {
            if (HasPlayer(playerData.Guid))
            {
                return;
            }

            ServerPlayer player = CreatePlayer(playerData);
            player.PlayerData = playerData;

            // Picks the smallest PlayerID not yet used, so ids freed by removed players are
            // reused. With ids 0, 1 and 3 taken, the loop stops at 2. The new player is not in the
            // list yet, so it cannot match itself.
            int newPlayerIndex = 0;
            while (m_OrderedPlayers.Any(pl => pl.PlayerID == newPlayerIndex))
            {
                newPlayerIndex++;
            }
            m_Players[playerData.Guid] = player;
            m_OrderedPlayers.Add(player);

            if (m_PlayerSpawnManager != null)
            {
                player.transform.position = DisplacementPositionForPlayer(newPlayerIndex);
            }

            if (!SceneContext.GenericServersideClientStateManager.HasState(playerData.Guid))
            {
                AddPlayerState(playerData);
            }
            BaseClientState clientState = SceneContext.GenericServersideClientStateManager.GetState<BaseClientState>(playerData.Guid);

            InitializePlayer(player, newPlayerIndex, playerData, clientState);

            // Every client gets the full guid order after each addition, so the order seen on
            // clients matches m_OrderedPlayers.
            string[] orderedPlayerGuids = m_OrderedPlayers.Select(pl => pl.Guid).ToArray<string>();

            SceneContext.GenericServersideClientStateManager.UpdateAllClients<BaseClientState>( s => {
                s.OrderedPlayersGuids = orderedPlayerGuids;
                s.IsTutorial = SceneContext.Config.IsTutorial;
            });

            if (setPosition) { 
                ResetPlayer(playerData.Guid);
            }

            // AI is attached for AI players and for players who are already disconnected when
            // added; both need an NPC prefab.
            if (playerData.IsAI && m_NPCPrefab != null)
            {
                AddAIToPlayer(player);
            } else if (playerData.IsDisconnected && m_NPCPrefab != null)
            {
                AddAIToPlayer(player);
            }

            if (OnPlayerAdded != null)
            {
                OnPlayerAdded.Invoke(player);
            }
        }

        /// <summary>
        /// The AI object is parented under the player without keeping its world position and is
        /// initialised with that player.
        /// </summary>
        private void AddAIToPlayer(ServerPlayer player)
        {
            GameObject aiObject = Instantiate(m_NPCPrefab, player.cachedTransform, false);
            BaseAI playerAI = aiObject.GetComponent<BaseAI>();
            playerAI.Initialize(player);
        }

        protected virtual void OnPlayersCreated()
        {
        }

        protected virtual void OnPlayersInitialized()
        {
            SceneContext.ServerUI.RefreshPlayersWidgets(false, true, true);
        }

        /// <summary>
        /// Parks every player at its displacement position, then spawns and resets them in
        /// GetOrderedPlayerData order. The spawn manager is asked for one point per player, so that
        /// order decides who gets which point. Sabotage images are reset and alive lists are
        /// re-sent at the end.
        /// </summary>
        public virtual void ResetPlayers()
        {
            if (m_PlayerSpawnManager != null)
            {
                m_OrderedPlayers.ForEach(p => {
                    p.cachedTransform.position = DisplacementPositionForPlayer(p.PlayerID);
                });
            }

            GetOrderedPlayerData(m_OrderedPlayers.Select(p => p.PlayerData).ToList()).ForEach(p => { ResetPlayer(p.Guid); });

            KNEvents.Instance.Raise(new Sabotage_ResetSabotageImages());

            UpdateAlivePlayers();
        }

        /// <summary>
        /// Every client state receives the same two arrays: all player guids and those alive. With
        /// four players and one dead, the first holds four guids and the second three.
        /// </summary>
        public virtual void UpdateAlivePlayers()
        {
            string[] ingamePlayerGuids = m_OrderedPlayers.Select(p => p.Guid).ToArray<string>();
            string[] alivePlayerGuids = m_OrderedPlayers.Where(p => p.IsAlive).Select(p => p.Guid).ToArray<string>();

            m_OrderedPlayers.ForEach(p => {
                p.BaseClientState.IngamePlayerGUIDs = ingamePlayerGuids;
                p.BaseClientState.AlivePlayerGUIDs = alivePlayerGuids;
            });
        }

        public void SetPlayersEnabled(bool enabled)
        {
            m_OrderedPlayers.ForEach(p => p.gameObject.SetActive(enabled));
        }

        /// <summary>
        /// The guid keys are unique because they come from the roster, so Add never meets a
        /// duplicate.
        /// </summary>
        public Dictionary<string, PlayerAvatarView> GetAvatarViews()
        {
            Dictionary<string, PlayerAvatarView> avatars = new Dictionary<string, PlayerAvatarView>();

            Players.ForEach(p => avatars.Add(p.Guid, p.AvatarView));

            return avatars;
        }

        public Dictionary<string, PlayerAvatarWidget> GetAvatarWidgets()
        {
            Dictionary<string, PlayerAvatarWidget> avatars = new Dictionary<string, PlayerAvatarWidget>();

            Players.ForEach(p => avatars.Add(p.Guid, p.AvatarWidget));

            return avatars;
        }

        /// <summary>
        /// Places the player before calling its Reset. The guid must be present, or the dictionary
        /// lookup throws.
        /// </summary>
        public virtual void ResetPlayer(string guid)
        {
            SpawnPlayerToPosition(guid);
            m_Players[guid].Reset();
        }

        /// <summary>
        /// Velocities are zeroed before moving the player, so a rigidbody does not carry momentum
        /// into its new spawn pose.
        /// </summary>
        public virtual void SpawnPlayerToPosition(string guid)
        {
            ServerPlayer player = m_Players[guid];
            Transform placementTransform = GetPlayerSpawnPoint(player);
            if (player.cachedRigidbody)
            {
                player.cachedRigidbody.velocity = Vector3.zero;
                player.cachedRigidbody.angularVelocity = Vector3.zero;
            }
            player.cachedTransform.position = placementTransform.position;
            player.cachedTransform.rotation = placementTransform.rotation;
        }

        /// <summary>
        /// Without a spawn manager the player's own transform is returned, so spawning leaves
        /// position and rotation as they are.
        /// </summary>
        protected virtual Transform GetPlayerSpawnPoint(ServerPlayer player)
        {
            Transform t = player.cachedTransform;
            if (m_PlayerSpawnManager != null)
            {
                t = m_PlayerSpawnManager.GetNextSpawnPoint();
            }
            return t;
        }

        /// <summary>
        /// Sabotage icons are hidden first, then each player goes to WIN_ROUND if it is among the
        /// current round's winners and to LOSE_ROUND otherwise.
        /// </summary>
        public virtual void SwitchPlayersToRoundResult()
        {
            Players.ForEach(p => p.HideAllSabotageIcons());

            List<PlayerData> winners = ScoringManager.Instance.GetRoundWiners(SceneContext.GameState.CurrentRound);
            Players.ForEach(p => {
                bool isWinner = winners.Exists(wp => wp.Guid == p.Guid);
                if (isWinner)
                {
                    p.ChangeState(ServerPlayer.EGenericPlayerState.WIN_ROUND);
                }
                else
                {
                    p.ChangeState(ServerPlayer.EGenericPlayerState.LOSE_ROUND);
                }
            });
        }

        /// <summary>
        /// When a cooldown ends, the instigator's UI goes back to DEAD if ShouldDisplayNextSabotage
        /// allows another pick; by default that means the instigator is still dead.
        /// </summary>
        private void OnSabotageCooldownComplete(SabotageCooldownCompleteEvent e)
        {
            ServerPlayer instigator = GetPlayerFromGuid(e.PlayerGuid);

            if (ShouldDisplayNextSabotage(instigator))
            {
                instigator.BaseClientState.UIState = UIClientStates.DEAD;
            }
        }

        protected virtual bool ShouldDisplayNextSabotage(ServerPlayer p)
        {
            return !p.IsAlive;
        }

        /// <summary>
        /// The target is checked before anything changes, so a rejected pick leaves the
        /// instigator's UI, cooldown and stats untouched.
        /// </summary>
        private void OnSabotagePicked(SabotagePlayerChoiceMessageEvent e)
        {
            ServerPlayer instigator = GetPlayerFromGuid(e.PlayerGuid);

            ServerPlayer target = GetPlayerFromGuid(e.Message.TargetPlayerGUID);

            if (!CanSabotagePlayer(target))
            {
                D.CoreWarning("Player can't be sabotaged: " + target.Guid, null);
                return;
            }

            BoostType boostType = e.Message.SabotageType;

            instigator.BaseClientState.UIState = UIClientStates.SABOTAGE_TIMER;
            // A non-zero cooldown in the flow config overrides the rules. With zero in the config,
            // the tutorial or normal cooldown from the game rules is used.
            instigator.BaseClientState.SabotageCooldown = FranticsSettings.FlowConfig.SabotageCooldown == 0 ? (SceneContext.Config.IsTutorial ? SceneContext.GameRules.Sabotage.TutorialCooldown : SceneContext.GameRules.Sabotage.NormalCooldown) : FranticsSettings.FlowConfig.SabotageCooldown;
            global::AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, instigator.AvatarInfo.AvatarID, false);

            // Both sides' statistics are updated, and the target also records who sabotaged it,
            // before the sabotage is applied.
            instigator.AddToStat(PlayerStatisticsType.SABOTAGING_COUNT, 1);
            target.AddToStat(PlayerStatisticsType.GOT_SABOTAGED_COUNT, 1);
            target.AddToSabotagedStat(instigator.Guid, 1f);

            ApplySabotage(e.Message.TargetPlayerGUID, boostType);
        }

        protected virtual void ApplySabotage(string playerGUID, BoostType boostType)
        {
            ServerPlayer player = GetPlayerFromGuid(playerGUID);
            player.ApplySabotage(boostType);
        }

        /// <summary>
        /// Sabotage is allowed only while the game state's raw value equals ROUND and the target is
        /// alive.
        /// </summary>
        public virtual bool CanSabotagePlayer(ServerPlayer p)
        {
            return SceneContext.GameState.CurrentState.GetStateRawValue() == (int)GameStateBase.EGenericGameStates.ROUND && p.IsAlive;
        }

        public void ApplyAllPlayersBoost(bool consume = true)
        {
            foreach (ServerPlayer player in Players)
            {
                player.ApplyCurrentBoosts(consume);
            }
        }

        public List<GameObject> GetPlayerGameObjects()
        {
            return m_OrderedPlayers.Select(p => p.gameObject).ToList();
        }

        /// <summary>
        /// Combines the new handler with any stored for this guid and writes the result back.
        /// Delegates are immutable, so without the write-back the stored entry would not change.
        /// </summary>
        public void AddListenerForAxis(string playerID, PlayerGyroscopeEvent del)
        {
            PlayerGyroscopeEvent playerEvent;
            if (m_OnPlayerGyroscopeEvent.TryGetValue(playerID, out playerEvent))
            {
                m_OnPlayerGyroscopeEvent[playerID] = playerEvent += del;
            }
            else
            {
                m_OnPlayerGyroscopeEvent[playerID] = del;
            }
        }

        public void RemoveListenerForAxis(string playerID, PlayerGyroscopeEvent del)
        {
            if (m_OnPlayerGyroscopeEvent.ContainsKey(playerID))
            {
                m_OnPlayerGyroscopeEvent[playerID] -= del;
            }
        }

        /// <summary>
        /// Input is passed on only after the game has started and only for a guid in the roster; a
        /// guid with no listeners is ignored.
        /// </summary>
        public void UpdateMovementForID(string playerID, GyroAxisMessage axis)
        {
            if (SceneContext.GameState.IsGameStarted)
            {
                if (!IsPlayerIdValid(playerID))
                {
                    return;
                }

                if (m_OnPlayerGyroscopeEvent.ContainsKey(playerID) && m_OnPlayerGyroscopeEvent[playerID] != null)
                {
                    m_OnPlayerGyroscopeEvent[playerID](axis);
                }
            }
        }

        /// <summary>
        /// Unlike the axis version, this checks the guid first, so listeners are never stored for
        /// players outside the roster.
        /// </summary>
        public void AddListenerForButtonUp(string playerID, PlayerButtonUpEvent del)
        {
            if (!IsPlayerIdValid(playerID))
            {
                return;
            }

            PlayerButtonUpEvent playerEvent;
            if (m_OnPlayerButtonUpEvent.TryGetValue(playerID, out playerEvent))
            {
                m_OnPlayerButtonUpEvent[playerID] = playerEvent += del;
            }
            else
            {
                m_OnPlayerButtonUpEvent[playerID] = del;
            }
        }

        public void RemoveListenerForButtonUp(string playerID, PlayerButtonUpEvent del)
        {
            m_OnPlayerButtonUpEvent[playerID] -= del;
        }

        public void AddListenerForButtonDown(GameObject playerGO, PlayerButtonDownEvent del)
        {
            ServerPlayer p = playerGO.GetComponent<ServerPlayer>();
            AddListenerForButtonDown(p.Guid, del);
        }

        public void AddListenerForButtonDown(string playerID, PlayerButtonDownEvent del)
        {
            if (!IsPlayerIdValid(playerID))
            {
                return;
            }

            PlayerButtonDownEvent playerEvent;
            if (m_OnPlayerButtonDownEvent.TryGetValue(playerID, out playerEvent))
            {
                m_OnPlayerButtonDownEvent[playerID] = playerEvent += del;
            }
            else
            {
                m_OnPlayerButtonDownEvent[playerID] = del;
            }
        }

        /// <summary>
        /// Invokes every button-down handler registered for this guid with the pressed button id.
        /// </summary>
        public void SetPlayerButtonDown(string playerID, byte ButtonID)
        {
            if (!IsPlayerIdValid(playerID))
            {
                return;
            }

            if (m_OnPlayerButtonDownEvent.ContainsKey(playerID) && m_OnPlayerButtonDownEvent[playerID] != null)
            {
                m_OnPlayerButtonDownEvent[playerID](ButtonID);
            }
        }

        public GameObject GetPlayerGameObjectFromIndex(int index)
        {
            return GetPlayerFromIndex(index).gameObject;
        }

        /// <summary>
        /// The index is a PlayerID, not a list position, since ids can have gaps after removals. It
        /// returns null for an unknown id.
        /// </summary>
        public ServerPlayer GetPlayerFromIndex(int index)
        {
            if (!IsPlayerIdValid(index))
            {
                return null;
            }

            return m_OrderedPlayers.FirstOrDefault(p => p.PlayerID == index);
        }

        /// <summary>
        /// Unlike the non-generic overload, this throws for an unknown guid, and a player that is
        /// not a T makes the cast throw.
        /// </summary>
        public T GetPlayerFromGuid<T>(string guid) where T : ServerPlayer
        {
            return (T)m_Players[guid];
        }

        public ServerPlayer GetPlayerFromGuid(string guid)
        {
            return m_Players.ContainsKey(guid) ? m_Players[guid] : null;
        }

        public void ChangePlayerState(string guid, System.Enum stateName)
        {
            m_Players[guid].ChangeState(stateName);
        }

        public void ChangeAllPlayerState(System.Enum stateName)
        {
            for (int i = 0; i < m_OrderedPlayers.Count; i++)
            {
                ChangePlayerState(m_OrderedPlayers[i].Guid, stateName);
            }
        }

        protected virtual ServerPlayer CreatePlayer(PlayerData p)
        {
            GameObject newPlayerGO = Instantiate(m_PlayerPrefab, transform);
            return newPlayerGO.GetComponent<ServerPlayer>();
        }

        public bool IsPlayerIdValid(int playerID)
        {
            bool validPlayerID = m_OrderedPlayers.Any(p => p.PlayerID == playerID);
            if (!validPlayerID)
            {
                D.CoreError("Invalid Player ID passed to ServerPlayerManager.", null);
            }
            return validPlayerID;
        }

        public bool IsPlayerIdValid(string playerID)
        {
            if (string.IsNullOrEmpty(playerID) || !m_Players.ContainsKey(playerID))
            {
                D.CoreError("Invalid Player ID passed to ServerPlayerManager: " + (string.IsNullOrEmpty(playerID) ? "NULL or empty" : playerID) + " , Player count: " + m_Players.Count, null);
                return false;
            }
            return true;
        }

        public int GetPlayerIndex(string guid)
        {
            ServerPlayer p = m_Players[guid];

            if (p == null)
            {
                D.CoreError("Player guid not found: " + guid, null);
            }

            return p.PlayerID;
        }

        /// <summary>
        /// The sort is stable and ascending, so Last picks the highest count, and on a tie the
        /// latest of those players in roster order. With crowns 2, 5, 5 it returns the second
        /// player with 5. It expects at least one player.
        /// </summary>
        public PlayerData GetPlayerMostCrowns()
        {
            return (m_OrderedPlayers.OrderBy(p => p.PlayerData.CrownsCount).ToList().Last()).PlayerData;
        }

        /// <summary>
        /// Counts how many players share the top crown count: crowns 2, 5, 5 give 2.
        /// </summary>
        public int GetPlayerCountMostCrowns()
        {
            int maxCrowns = GetPlayerMostCrowns().CrownsCount;
            int playerCountMostCrowns = 0;
            for (int p = 0; p < Players.Count; p++)
            {
                if (Players[p].PlayerData.CrownsCount == maxCrowns)
                {
                    playerCountMostCrowns++;
                }
            }
            return playerCountMostCrowns;
        }

        public PlayerData GetPlayerMostCoins()
        {
            return (m_OrderedPlayers.OrderBy(p => p.PlayerData.CoinsCount).ToList().Last()).PlayerData;
        }

        /// <summary>
        /// With no list given, all players' data comes back in roster order. Otherwise each entry
        /// is read as a PlayerID and looked up through GetPlayerFromIndex.
        /// </summary>
        public List<PlayerData> GetPlayerDataList(List<int> indexList = null)
        {
            if (indexList == null)
            {
                return m_OrderedPlayers.Select(p => p.PlayerData).ToList();
            }
            else
            {
                return indexList.Select(i => GetPlayerFromIndex(i).PlayerData).ToList();
            }
        }

        public void UpdateAllPlayers<T>(System.Action<T> action) where T : ServerPlayer
        {
            for (int p = 0; p < m_OrderedPlayers.Count; p++)
            {
                action((T)m_OrderedPlayers[p]);
            }
        }

        public void HidePlayersSabotage()
        {
            Players.ForEach(p => p.HideAllSabotageIcons());
        }

        /// <summary>
        /// Raised by Initialise and ReInitializePlayers with the manager's live ordered player
        /// list.
        /// </summary>
        public class PlayersInitializedEvent : KNBaseEvent
        {
            public List<ServerPlayer> Players;
        }
    }
}
