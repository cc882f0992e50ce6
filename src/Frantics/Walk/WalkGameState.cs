/*
 * Runs the server side of the walk hub between minigames as a state machine. On level start,
 * StartFlow may play a how-to-win animation and gives each player a tactical hint. It then either
 * picks the next game itself in a full game, or waits in the intro state for a client's
 * WalkGameSelectedEvent. Selecting a game enters WaitForReadyState, and once enough players are
 * ready a delayed coroutine moves to LoadGame, where the fox may announce the game before
 * FlowManager loads it. m_SelectedGameConfig, m_ReadyPlayers and m_AwaitingReady are shared by
 * event handlers and state callbacks, and WalkPlayerManager.SetAllClientStates reads CurrentState
 * and ReadyPlayers to choose each client's UI.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.UIServer;
using Frantics.Wrapper;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex;
using UnityEngine;
using UnityEngine.Networking.NetworkSystem;
using System.Collections;
using System.Collections.Generic;
namespace Frantics.Walk
{
    public class WalkGameState : GameStateBase, IWalkSceneContextInjector
    {
        /// <summary>
        /// WaitForReadyState is 9, so by implicit increment LoadGame, HandOff and WaitUntilOnScreen
        /// are 10, 11 and 12.
        /// </summary>
        public enum EGameState : byte
        {
            WaitForReadyState = 9,
            LoadGame,
            HandOff,
            WaitUntilOnScreen
        }
        public WalkSceneContext WalkSceneContext { get; set; }
        /// <summary>
        /// Read by WalkPlayerManager.SetAllClientStates to decide which players are still asked for
        /// ready.
        /// </summary>
        public HashSet<string> ReadyPlayers
        {
            get
            {
                return m_ReadyPlayers;
            }
        }

        /// <summary>
        /// GUIDs of players that sent a ready message. It is cleared in StartFlow, and entries are
        /// removed when a player leaves.
        /// </summary>
        private HashSet<string> m_ReadyPlayers = new HashSet<string>();
        /// <summary>
        /// Null until SelectGame runs. Read when entering WaitForReadyState and LoadGame, and when
        /// a player joins.
        /// </summary>
        private MinigameConfig m_SelectedGameConfig;

        protected override void Awake()
        {
            base.Awake();
            // Runs before any use of WalkSceneContext in this method, such as hiding the fox.
            this.Inject(gameObject);

            // The generic intro state only needs an update hook, which drives the fox idle talk.
            m_IntroToGameState.onUpdateState += OnUpdateIntroToGameState;

            // custom states
            CreateState(EGameState.WaitForReadyState, OnUpdateWaitForReadyState, OnEnterWaitForReadyState, null);
            CreateState(EGameState.HandOff, null, OnEnterHandOffState, null);
            // LoadGame and WaitUntilOnScreen use coroutine enter handlers so they can wait on
            // timers and fox audio.
            CreateCoroutineState(EGameState.LoadGame, null, OnEnterLoadGameState, null);
            CreateCoroutineState(EGameState.WaitUntilOnScreen, null, OnEnterWaitUntilOnScreen, null);

            KNEvents.Instance.AddListener<WalkGameSelectedEvent>(OnGameSelected);
            KNEvents.Instance.AddListener<WalkPlayerReadyEvent>(OnPlayerReady);

            // hide the fox at start
            WalkSceneContext.Fox.gameObject.SetActive(false);

            m_PlayerManager.OnPlayerAdded += OnPlayerAdded;
            m_PlayerManager.OnPlayerRemoved += OnPlayerRemoved;

            // Registers this instance with FlowManager; OnDestroy clears it with null.
            FlowManager.Instance.SetWalkGameState(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<WalkGameSelectedEvent>(OnGameSelected);
            KNEvents.Instance.RemoveListener<WalkPlayerReadyEvent>(OnPlayerReady);
            m_PlayerManager.OnPlayerAdded -= OnPlayerAdded;
            m_PlayerManager.OnPlayerRemoved -= OnPlayerRemoved;

            // The handle exists only after the fox has talked at least once.
            if (m_FoxTalkAudio != null)
            {
                AudioClipHandle.ReleaseHandle(m_FoxTalkAudio);
            }

            FlowManager.Instance.SetWalkGameState(null);
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            StartCoroutine(StartFlow());

            WalkSceneContext.SpecificServerUI.ShowStateOfGame(true);
        }

        /// <summary>
        /// Each visit to the walk starts from no ready players, no selection and no pending ready
        /// wait.
        /// </summary>
        private IEnumerator StartFlow()
        {
            m_ReadyPlayers.Clear();
            m_SelectedGameConfig = null;
            m_AwaitingReady = false;

            string animId = FlowManager.Instance.HowToWinAnimationId;

            // A null animation id skips the tutorial and its two half-second pauses.
            if (animId != null)
            {
                SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

                // tell players to look at the TV
                WalkSceneContext.PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

                yield return new WaitForSeconds(0.5f);

                yield return StartCoroutine(WalkSceneContext.ServerUI.DisplayTutorialAnimationAndWait(animId, true));

                yield return new WaitForSeconds(0.5f);

                // switch back to following mode
                SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.FOLLOWING);
            }

            // Tactical hints are written into client states before a state change makes
            // SetAllClientStates push them.
            SendTactical();

            // A full game selects the next minigame at once and goes straight to
            // WaitForReadyState. Otherwise the intro state waits for a client's selection.
            if (FlowManager.Instance.IsFullGame)
            {
                FlowManager.Instance.SkipLevelsUntilMinigame();
                MinigameConfig config = FlowManager.Instance.GetNextLevel();
                SelectGame(config);
            }
            else
            {
                ChangeState(EGenericGameStates.INTRO_TO_GAME);
            }

            // force all clients to the correct state
            ((WalkPlayerManager)WalkSceneContext.PlayerManager).SetAllClientStates();

            // With final mode on and a previous game played, a 2.5-second announcement shows that
            // game's name and server icon.
            if (FlowManager.Instance.GameSelection.FinalMode == GameSelection.FinalGameMode.On)
            {
                if (FlowManager.Instance.LastMinigameConfig != null)
                {
                    string text = string.Format("GEN_FinalGameItemUnlocked".NapLocalized(), FlowManager.Instance.LastMinigameConfig.Minigame.displayName.NapLocalized());
                    var minigameDefinition = MinigameLoadingDefinitionsManager.Instance.GetDefinition(FlowManager.Instance.LastMinigameConfig.Minigame.levelName);
                    var icon = minigameDefinition.ServerGameIcon;

                    UIServerAnnouncement.Instance.PushAnnouncement(new ServerAnnouncementSetup(text, icon, 2.5f));
                }
            }

            // init the idle fox talk
            m_NextFoxTalkTimeStamp = Time.time + UnityEngine.Random.Range(WalkRules.Instance.m_FoxTalkIntervalMin, WalkRules.Instance.m_FoxTalkIntervalMax);
        }

        /// <summary>
        /// The HandOff state's enter handler disables the walk camera, and WalkPlayer ignores
        /// button presses while in it. The returned info carries the avatar views, widgets and
        /// camera controller.
        /// </summary>
        public AdditiveHandOffInfo HandOff()
        {
            ChangeState(EGameState.HandOff);

            var handOff = new AdditiveHandOffInfo();
            handOff.AvatarViews = m_PlayerManager.GetAvatarViews();
            handOff.AvatarWidgets = m_PlayerManager.GetAvatarWidgets();
            handOff.CameraController = SceneContext.CameraController;
            return handOff;
        }

        /// <summary>
        /// After the handoff, players and the server UI are disabled, and each player gets a
        /// reliable WalkHandOffCompleteMessage.
        /// </summary>
        public void HandOffCompleted()
        {
            WalkSceneContext.PlayerManager.SetPlayersEnabled(false);
            WalkSceneContext.ServerUI.gameObject.SetActive(false);
            for (int index = 0; index < m_PlayerManager.PlayerCount; ++index)
            {
                WalkSceneContext.Networking.SendToClient(new WalkHandOffCompleteMessage(), m_PlayerManager.Players[index].Guid, NetworkSender.Channel.Reliable);
            }
        }

        private void OnEnterHandOffState(FSMState fromState)
        {
            WalkSceneContext.CameraController.ModularCamera.GetComponent<Camera>().enabled = false;
        }

        /// <summary>
        /// Only pausing changes the ambient sound. Every TranslateOnAxis and the environment
        /// spawner are enabled exactly when not paused.
        /// </summary>
        public void SetWalkPaused(bool paused)
        {
            if (paused == true)
            {
                AudioHelper.ChangeAmbient(AudioList.Sounds.NONE);
            }

            TranslateOnAxis[] translateOnAxes = FindObjectsOfType<TranslateOnAxis>();
            WalkEnvironmentSpawner envSpawner = FindObjectOfType<WalkEnvironmentSpawner>();
            foreach (var translateOnAxis in translateOnAxes)
            {
                translateOnAxis.enabled = !paused;
            }

            // make sure we don't spawn new caravans or rocks
            envSpawner.enabled = !paused;
        }

        /// <summary>
        /// Selections are ignored until every player has all data. They are also ignored outside
        /// INTRO_TO_GAME, so one arriving during the ready wait or loading is dropped.
        /// </summary>
        private void OnGameSelected(WalkGameSelectedEvent e)
        {
            bool ready = ((WalkPlayerManager)m_PlayerManager).AllPlayersHasAllData;
            if (!ready)
            {
                return;
            }

            if (CurrentState == EGenericGameStates.INTRO_TO_GAME)
            {
                MiniGame miniGame = EnabledGames.Instance.GetMinigame(e.Message.LevelId);
                var config = new MinigameConfig(miniGame.levelName);
                config.Mode = (EGameMode)e.Message.Mode;
                // Intermezzo games are loaded additively; other game types keep the default.
                if (miniGame.GameType == GameType.Intermezzo)
                {
                    config.LoadAdditively = true;
                }
                SelectGame(config);
            }
        }

        private void SelectGame(MinigameConfig config)
        {
            // and wait for every one to be ready
            m_SelectedGameConfig = config;
            ChangeState(EGameState.WaitForReadyState);
        }

        /// <summary>
        /// Picks one hint per player, in this priority: biggest enemy, then sabotage, then the
        /// crown leader when GetPlayerCountMostCrowns reports 1, then the coin leader. No hints are
        /// sent in a debug session or before any game was played. Example: a player with no enemy
        /// or sabotage data who alone holds the most crowns gets "MOST_CROWNS_YOU" and a null other
        /// player.
        /// </summary>
        private void SendTactical()
        {
            var lastGame = FlowManager.Instance.LastMinigameConfig;

            // Computed once, because it is the same for every player in the loop.
            int playerMostCrowns = m_PlayerManager.GetPlayerCountMostCrowns();

            if (FlowManager.Instance.GameSelection.Mode != GameSelection.GameMode.DEBUG_SESSION &&
                lastGame != null)
            {
                // send tactical state
                for (int index = 0; index < m_PlayerManager.PlayerCount; ++index)
                {
                    string otherPlayer = m_PlayerManager.Players[index].PlayerData.Statistics.GetBiggestEnemy();
                    string tacticalText = string.Empty;
                    // The biggest-enemy hint uses the last game's level name in upper case as its
                    // key.
                    if (otherPlayer != null)
                    {
                        // most articipated game
                        tacticalText = lastGame.LevelName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // most sabotaged
                        otherPlayer = m_PlayerManager.Players[index].PlayerData.Statistics.GetMostSabotagedByEnemy();
                        if (otherPlayer != null)
                        {
                            tacticalText = "SABOTAGE";
                        }
                        else if (playerMostCrowns == 1)
                        {
                            // most crowns
                            otherPlayer = m_PlayerManager.GetPlayerMostCrowns().Guid;
                            // When the leader is the player themselves, the key gets the _YOU
                            // suffix and no other player is named.
                            if (otherPlayer == m_PlayerManager.Players[index].Guid)
                            {
                                tacticalText = "MOST_CROWNS_YOU";
                                otherPlayer = null;
                            }
                            else
                            {
                                tacticalText = "MOST_CROWNS";
                            }
                        }
                        else
                        {
                            // most coins
                            otherPlayer = m_PlayerManager.GetPlayerMostCoins().Guid;
                            if (otherPlayer == m_PlayerManager.Players[index].Guid)
                            {
                                tacticalText = "MOST_COINS_YOU";
                                otherPlayer = null;
                            }
                            else
                            {
                                tacticalText = "MOST_COINS";
                            }
                        }
                    }

                    (m_PlayerManager.Players[index].BaseClientState as WalkClientState).OtherPlayerGuid = otherPlayer;
                    (m_PlayerManager.Players[index].BaseClientState as WalkClientState).TacticalGameKey = tacticalText;

                    // The enemy statistic is cleared after it has been read for this hint.
                    m_PlayerManager.Players[index].PlayerData.Statistics.CleanEnemyValue();
                }
            }
        }

        /// <summary>
        /// Every client's claimed-avatar list is refreshed. If the newcomer still lacks data, any
        /// pending ready wait is cancelled and the flow returns to the intro state.
        /// </summary>
        private void OnPlayerAdded(ServerPlayer player)
        {
            WalkSceneContext.GenericServersideClientStateManager.UpdateAllClients<BaseClientState>(s => s.ClaimedAvatars = MyNetworkManager.Instance.ClaimedActiveAvatars);

            bool ready = ((WalkPlayerManager)m_PlayerManager).AllPlayersHasAllData;
            if(!ready)
            {
                m_AwaitingReady = false;
                ChangeState(EGenericGameStates.INTRO_TO_GAME);
            }

            var playerState = player.BaseClientState as WalkClientState;

            // new player so send what the fox has selected
            playerState.SelectedGameId = (byte)(m_SelectedGameConfig != null ? m_SelectedGameConfig.MinigameIndex : 0);

            ((WalkPlayerManager)m_PlayerManager).SetAllClientStates();
        }

        private void OnPlayerRemoved(ServerPlayer p)
        {
            if (m_ReadyPlayers.Contains(p.Guid))
            {
                m_ReadyPlayers.Remove(p.Guid);
            }

            // A leaving player can complete the ready count while waiting for confirmations.
            if (m_AwaitingReady && m_ReadyPlayers.Count >= m_PlayerManager.IngamePlayerDatasCount)
            {
                m_AwaitingReady = false;
                StartCoroutine(SendDelayedLoad());
            }
        }

        /// <summary>
        /// A repeated ready from the same player changes nothing, because the set ignores
        /// duplicates. Ready messages that arrive while not awaiting are still recorded. Example:
        /// with 3 in-game player datas, the third distinct ready message starts the load.
        /// </summary>
        private void OnPlayerReady(WalkPlayerReadyEvent e)
        {
            WalkPlayerManager playerManager = (WalkPlayerManager)m_PlayerManager;
            if (!m_ReadyPlayers.Contains(e.PlayerGuid))
            {
                m_ReadyPlayers.Add(e.PlayerGuid);
                playerManager.SetAllClientStates();
            }

            // Compares against in-game player data rather than connected players. Only the first
            // ready message reaching the count starts the SendDelayedLoad coroutine.
            if (m_AwaitingReady && m_ReadyPlayers.Count >= m_PlayerManager.IngamePlayerDatasCount)
            {
                m_AwaitingReady = false;
                StartCoroutine(SendDelayedLoad());
            }
        }

        /// <summary>
        /// Set true on entering WaitForReadyState and cleared before SendDelayedLoad starts, so the
        /// load is started once.
        /// </summary>
        private bool m_AwaitingReady = false;
        /// <summary>
        /// 0 means the idle talk has not been scheduled yet, and UpdateFoxIdleTalk does nothing
        /// until StartFlow sets it.
        /// </summary>
        private float m_NextFoxTalkTimeStamp = 0.0f;
        private AudioClipHandle m_FoxTalkAudio = null;

        /// <summary>
        /// While a clip plays, the deadline moves forward by each frame's deltaTime, so the
        /// interval counts only silent time. Example: a clip starts at time 100 and the next talk
        /// is set to 125. If the clip plays for 3 seconds, the deadline becomes about 128, which is
        /// 25 seconds after the clip ends.
        /// </summary>
        private void UpdateFoxIdleTalk()
        {
            if (m_FoxTalkAudio != null && m_FoxTalkAudio.IsPlaying)
            {
                m_NextFoxTalkTimeStamp += Time.deltaTime;
            }

            if (m_NextFoxTalkTimeStamp > 0 && Time.time > m_NextFoxTalkTimeStamp)
            {
                if (m_FoxTalkAudio != null)
                {
                    // The previous clip's handle is released before it is replaced.
                    AudioClipHandle.ReleaseHandle(m_FoxTalkAudio);
                }

                m_FoxTalkAudio = AudioHelper.PlayAudio(AudioList.Sounds.WALK_FOX_WAITING);

                // init the idle fox talk
                m_NextFoxTalkTimeStamp = Time.time + UnityEngine.Random.Range(WalkRules.Instance.m_FoxTalkIntervalMin, WalkRules.Instance.m_FoxTalkIntervalMax);
            }
        }

        private void OnUpdateIntroToGameState()
        {
            UpdateFoxIdleTalk();
        }

        /// <summary>
        /// Requires m_SelectedGameConfig, which SelectGame sets before changing to this state. Each
        /// player's client state is given the selected game id.
        /// </summary>
        private void OnEnterWaitForReadyState(FSMState fromState)
        {
            m_AwaitingReady = true;
            // send the config to all
            foreach (WalkPlayer player in SceneContext.PlayerManager.Players)
            {
                player.ClientState.SelectedGameId = m_SelectedGameConfig.MinigameIndex;

                // force all clients to the correct state
                ((WalkPlayerManager)m_PlayerManager).SetAllClientStates();
            }
        }

        private void OnUpdateWaitForReadyState()
        {
            UpdateFoxIdleTalk();
        }

        /// <summary>
        /// Lets any fox talk finish, then waits the configured response delay before loading.
        /// </summary>
        private IEnumerator SendDelayedLoad()
        {
            while (m_FoxTalkAudio != null && m_FoxTalkAudio.IsPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(FranticsSettings.FlowConfig.ResponseDelay);
            ChangeState(EGameState.LoadGame);
        }

        /// <summary>
        /// Unless FastPlay is set, Minigame and Final games first pause the walk, show the fox,
        /// focus the camera on it, stop the players and play a voice line. Intermezzo games skip
        /// all of this. The level is loaded only when no restart is in progress.
        /// </summary>
        private IEnumerator OnEnterLoadGameState(FSMState fromState)
        {
            if (!ServerPrefs.Instance.FastPlay)
            {
                if (m_SelectedGameConfig.Minigame.GameType == GameType.Minigame || m_SelectedGameConfig.Minigame.GameType == GameType.Final)
                {
                    SetWalkPaused(true);

                    // make the fox deliver the next game
                    WalkSceneContext.Fox.gameObject.SetActive(true);

                    // focus cam on fox
                    ((WalkCameraController)WalkSceneContext.CameraController).FocusOnFox(WalkSceneContext.Fox.transform);

                    // stop all players
                    ((WalkPlayerManager)WalkSceneContext.PlayerManager).StopPlayersWalking();

                    yield return new WaitForSeconds(0.3f);

                    // A minigame gets the next-game line with its level name. A final gets the
                    // crown intro when final mode is not On, and the final intro when it is.
                    if (m_SelectedGameConfig.Minigame.GameType == GameType.Minigame)
                    {
                        // non-final game
                        yield return StartCoroutine(WalkSceneContext.Fox.FoxDramaController.PlayNextGameVO("NextGame", m_SelectedGameConfig.Minigame.levelName));
                    }
                    else if (FlowManager.Instance.GameSelection.FinalMode != GameSelection.FinalGameMode.On)
                    {
                        yield return StartCoroutine(WalkSceneContext.Fox.FoxDramaController.PlayFoxClip("NextGame", AudioList.Sounds.WALK_FOX_INTRO_FINAL_CROWN));
                    }
                    else
                    {
                        yield return StartCoroutine(WalkSceneContext.Fox.FoxDramaController.PlayFoxClip("NextGame", AudioList.Sounds.WALK_FOX_INTRO_FINAL));
                    }
                }
            }

            if (!FlowManager.Instance.RestartInProgress)
            {
                FlowManager.Instance.LoadLevel(m_SelectedGameConfig);
                ((WalkPlayerManager)m_PlayerManager).SetAllClientStates();
            }

            yield return null;
        }

        /// <summary>
        /// Pushes client states, waits 4 seconds plus any fox talk still playing, then enters
        /// LoadGame.
        /// </summary>
        private IEnumerator OnEnterWaitUntilOnScreen(FSMState fromState)
        {
            ((WalkPlayerManager)m_PlayerManager).SetAllClientStates();

            // wait the anim of the fox
            yield return new WaitForSeconds(4);

            while (m_FoxTalkAudio != null && m_FoxTalkAudio.IsPlaying)
            {
                yield return null;
            }

            ChangeState(EGameState.LoadGame);
        }
    }
}
