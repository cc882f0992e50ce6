using GalvoNor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Frantics.PlayerComponents;
using Frantics.Spawners;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using Frantics.PELLERIXGameAnalytics;
using LansaRex.CameraSystem;
using LansaRex.Build;
using UnityEngine;

using Frantics.Core;
using Event = GalvoNor.KNBaseEvent;

using AudioClipHandle = GalvoNor.Audio.AudioClipHandle;

namespace Frantics.Core
{
    public class GameStateBase : FiniteStateMachine, ISceneContextInjector
    {
        public enum EGenericGameStates
        {
            INTRO_TO_GAME = 0,
            PRACTICE,
            INTRO_TO_ROUND,
            PRE_ROUND,
            ROUND,
            ROUND_RESULT,
            GAME_RESULT,
            DISABLE_GAME,
            HIGHEST,
        }

        public class InminigameAuctionFinishedEvent : KNBaseEvent
        {
        }

        public ServerSceneContext SceneContext { get; set; }

        public int CurrentRound => m_CurrentRound;

        public int GameTimeLeft => Mathf.CeilToInt(m_GameTimeLeft);

        public float GameTimePassed => m_WinningCondition.TimeLimitForGame - m_GameTimeLeft;

        [SerializeField] private Frantics.Spawners.ObjectSpawnerController[] m_CoinSpawners = Array.Empty<ObjectSpawnerController>();
        [SerializeField] private bool m_DisableResultScreen;
        protected bool m_TimerPaused = true;
        private bool m_CanSabotageInRound = true;
        private HashSet<string> m_ReadyPlayers = new HashSet<string>();
        private AudioClipHandle m_CelebrationSound;

        // Context references
        protected ServerPlayerManager m_PlayerManager;
        protected UIServerGeneric m_UIServer;
        protected BaseModularCameraController m_CameraController;

        protected bool m_UsingNewPracticeFlow;

        // States
        protected FSMState m_IntroToGameState;
        protected FSMState m_PracticeState;
        protected FSMState m_IntroToRoundState;
        protected FSMState m_PreRoundState;
        protected FSMState m_RoundState;
        protected FSMState m_ResultRoundState;
        protected FSMState m_ResultGameState;
        protected FSMState m_DisableState;

        private GameplayRoundEndEvent m_ResultRoundEvent;

        protected int m_CurrentRound;
        private GameRules.WinningCondition m_WinningCondition;
        private float m_GameTimeLeft;
        protected bool TimeAuctionCondition;

        public bool UsingGameTime => (m_WinningCondition.IsTimeLimitGame && m_CurrentRound >= m_WinningCondition.RoundCount) || m_WinningCondition.IsTimeLimitRounds;

        private List<int> m_PlayerWinnersIndex;

        protected bool m_IsGameStarted;

        private bool m_GameTimerStarted;

        private bool CanFinishRound => !Equals(CurrentState, EGenericGameStates.ROUND_RESULT) &&
                                       !Equals(CurrentState, EGenericGameStates.GAME_RESULT);

        private bool CanStartAuction => SceneContext.Config.AuctionsBetweenRounds &&
                                        SceneContext.GameRules.HasRulesForAuction(SceneContext.Config.Mode,
                                            SceneContext.GameRules.AuctionMode, CurrentRound, GameTimePassed) &&
                                        (!m_WinningCondition.IsTimeLimitGame || GameTimeLeft > 15);

        public bool CanSabotageInRound => m_CanSabotageInRound && SceneContext.GameRules.SabotagesEnabled;

        public bool CanSabotageTutorialCheck
        {
            get
            {
                if (!SceneContext.Config.IsTutorial)
                    return true;
                
                var gameRules = SceneContext.GameRules.GetWinningCondition(EGameMode.TUTORIAL);
                if (gameRules == null)
                    return false;

                var rulesCheck = CurrentRound > FranticsSettings.FlowConfig.RoundBeforeSabotageInTutorial;
                var roundsCheck = true;
                if (gameRules.IsTimeLimitGame)
                {
                    // Time limit based check
                    roundsCheck &= GameTimePassed > FranticsSettings.FlowConfig.TimeBeforeSabotageInTutorial;
                    roundsCheck &= m_GameTimeLeft > FranticsSettings.FlowConfig.SabotageDontEnableForLastSeconds;
                }
                var showSabotageCheck = CanShowSabotage();

                return rulesCheck && roundsCheck && showSabotageCheck;
            }
        }

        public virtual bool CanShowSabotage() => true;


        public bool IsGameStarted => m_IsGameStarted;

        public bool IsLastRound =>
            SceneContext.GameRules.IsLastRound(SceneContext.Config.Mode, m_CurrentRound, GameTimeLeft, m_GameTimerStarted);

        protected override void Awake()
        {
            base.Awake();

            SceneContextInjectorExtensions.Inject(this, gameObject);
            m_PlayerManager = SceneContext.PlayerManager;
            m_UIServer = SceneContext.ServerUI;
            m_CameraController = SceneContext.CameraController;
            m_WinningCondition = SceneContext.GameRules.GetWinningCondition(SceneContext.Config.Mode);

            // ~~~ States ~~~
            m_IntroToGameState = CreateCoroutineState(EGenericGameStates.INTRO_TO_GAME, null, OnEnterIntroToGame, OnExitIntroToGame);
            m_PracticeState = CreateCoroutineState(EGenericGameStates.PRACTICE, OnPracticeUpdate, OnEnterPractice, OnExitPractice);
            m_IntroToRoundState = CreateCoroutineState(EGenericGameStates.INTRO_TO_ROUND, null, OnEnterIntroToRound, OnExitIntroToRound);
            m_PreRoundState = CreateCoroutineState(EGenericGameStates.PRE_ROUND, null, OnEnterPreRound, OnExitPreRound);
            m_RoundState = CreateCoroutineState(EGenericGameStates.ROUND, OnRoundUpdate, OnEnterRound, OnExitRound);
            m_ResultRoundState = CreateCoroutineState(EGenericGameStates.ROUND_RESULT, null, OnEnterResultRound, null);
            m_ResultGameState = CreateCoroutineState(EGenericGameStates.GAME_RESULT, null, OnEnterResultGame, null);
            m_DisableState = CreateState(EGenericGameStates.DISABLE_GAME, null, OnEnterDisableGame, OnExitDisableGame);

            KNEvents.Instance.AddListener<GameplayResultEvent>(OnResultGame);
            KNEvents.Instance.AddListener<GameplayRoundEndEvent>(OnResultRound);
            KNEvents.Instance.AddListener<InminigameAuctionFinishedEvent>(OnMinigameAuctionFinished);
            KNEvents.Instance.AddListener<SceneLoader.StartGameEvent>(OnStartLevelInternal);
            KNEvents.Instance.AddListener<PracticeRoundEndEvent>(OnPracticeRoundFinishedEvent);

            PlayMusic();
        }

        private void OnStartLevelInternal(SceneLoader.StartGameEvent e)
        {
            if (e.LevelId != SceneContext.LevelId)
                return;

            PlayAmbient();

            m_PlayerManager.InitialiseGame();

            if (SceneContext.Config.Minigame.RequiresReadyToStart && !FranticsSettings.FlowConfig.AutoReadyForPCClients && !SceneContext.Config.InstructionWithoutReady)
            {
                KNEvents.Instance.AddListener<ReadyToPlayMessageEvent>(OnReadyToPlay);
                m_PlayerManager.ForEach<ServerPlayer>((p) =>
                {
                    p.BaseClientState.MustPressReady = true;
                });
                m_PlayerManager.ForEach<ServerPlayer>((p) =>
                {
                    SceneContext.GenericServersideClientStateManager.SendFullState(p.Guid);
                });
                StartCoroutine(SendFullStateWhileGameIsNotStarted());
            }
            else
            {
                StartGame();
            }

            WWSGAHelper.SendMinigameStarted(SceneContext.LevelName);
        }

        private IEnumerator SendFullStateWhileGameIsNotStarted()
        {
            while (!m_IsGameStarted)
            {
                for (int i = 0; i < m_PlayerManager.PlayerCount; i++)
                {
                    if (!m_ReadyPlayers.Contains(m_PlayerManager.Players[i].Guid))
                    {
                        D.NetLog($"{m_PlayerManager.Players[i].PlayerData.PlayerName} is not ready yet. Send Full State again to be sure 'Ready' button is displayed. Timestamp = {Time.realtimeSinceStartup}");
                        SceneContext.GenericServersideClientStateManager.SendFullState(m_PlayerManager.Players[i].Guid);
                    }
                }

                yield return new WaitForSeconds(2);
            }
        }

        private void StartGame()
        {
            if (m_IsGameStarted)
                return;

            if (SceneContext.MiniGame.GameType == GameType.Minigame)
            {
                if (SceneContext.GameRules.RemoveFoxAtStartTutorial)
                    SceneContext.Fox.gameObject.SetActive(!SceneContext.Config.IsTutorial);
            }
            
            SceneContext.GameRules.ResetTimedAuction();
            if (SceneContext.Config.IsTutorial)
            {
                SceneContext.GenericServersideClientStateManager.UpdateAllClients<BaseClientState>((s) =>
                {
                    s.SabotagesDisabled = true;
                });
            }
            
            if (!FlowManager.Instance.RestartInProgress)
            {
                if (CanStartAuction)
                {
                    FlowManager.Instance.StartIntermezzoBetweenRound(EssentialSceneNames.SCENE_AUCTION, SceneContext);
                    StartCoroutine(DisableDelayed(1.0f));
                }
                else
                {
                    TransitionCover.Instance.HideCoverDontWait();
                    m_IsGameStarted = true;
                    OnStartLevel();
                    FlowManager.Instance.IsGameStarted = true;
                    KNEvents.Instance.Raise(new GameStartedEvent()
                    {
                        LevelId = SceneContext.LevelId
                    });
                }
            }
        }

        protected virtual void OnStartLevel()
        {

        }

        private IEnumerator DelayedStartGame()
        {
            yield return new WaitForSeconds(FranticsSettings.FlowConfig.DelayStartGame);
            StartGame();
        }


        protected IEnumerator CalibrateGyro()
        {
            SceneContext.PlayerManager.BeginWaitForGyroCalibration();

            float startWaitTime = Time.time;
            while (!SceneContext.PlayerManager.IsAllPlayersCalibrated())
            {
                if (Time.time - startWaitTime > FranticsSettings.FlowConfig.ForceCalibrationTime)
                {
                    SceneContext.PlayerManager.EndWaitForGyroCalibration();
                    break;
                }

                yield return null;
            }
        }

        private void OnReadyToPlay(ReadyToPlayMessageEvent e)
        {
            if (!m_ReadyPlayers.Contains(e.PlayerGuid))
            {
                m_ReadyPlayers.Add(e.PlayerGuid);
                m_PlayerManager.GetPlayerFromGuid(e.PlayerGuid).BaseClientState.MustPressReady = false;
                m_PlayerManager.UpdateClientState(e.PlayerGuid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);
            }

            if (m_ReadyPlayers.Count >= m_PlayerManager.IngamePlayerDatasCount)
            {
                m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
                StartCoroutine(DelayedStartGame());
            }
        }

        protected override void Update()
        {
            base.Update();

            if (m_GameTimerStarted && !m_TimerPaused)
            {
                m_GameTimeLeft -= Time.deltaTime;

                if (m_GameTimeLeft <= 0)
                {
                    PauseGameTimer(true);
                    OnGameTimerFinished();
                }
            }

#if DEBUG_TOOLS && !SHIPING

            if (RuntimeBuildSettings.RuntimeInstance.IsDevelopment)
            {
                if (ShortcutController.Instance.IsShortcutPressed(ShortcutController.EShortcuts.END_ROUND))
                {
                    m_CurrentRound = m_WinningCondition.RoundCount;
                    m_GameTimeLeft = 0;
                    StopAllCoroutines();
                    ChangeState(EGenericGameStates.ROUND_RESULT);
                }

                if (Input.GetKeyDown(KeyCode.K))
                {
                    FlowManager.Instance.StartIntermezzoBetweenRound(EssentialSceneNames.SCENE_AUCTION, SceneContext);
                    StartCoroutine(DisableDelayed(1.0f));
                }

                if (Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
                    StartGame();
                }
            }
#endif
        }

        protected virtual void PlayMusic()
        {
            AudioHelper.ChangeMusic(SceneContext.Config.Minigame.MusicAudioID, 0);
        }
        protected virtual void PlayAmbient()
        {
            AudioHelper.ChangeAmbient(SceneContext.Config.Minigame.AmbientAudioID);
        }

        public virtual void PauseCoinSpawners()
        {
            if (m_CoinSpawners != null)
            {
                for (int spawnerIterator = 0; spawnerIterator < m_CoinSpawners.Length; ++spawnerIterator)
                {
                    if (m_CoinSpawners[spawnerIterator] != null)
                    {
                        m_CoinSpawners[spawnerIterator].SetPaused(true);
                    }
                }
            }
        }

        public virtual void ResumeCoinSpawners()
        {
            if (m_CoinSpawners != null)
            {
                for (int spawnerIterator = 0; spawnerIterator < m_CoinSpawners.Length; ++spawnerIterator)
                {
                    if (m_CoinSpawners[spawnerIterator] != null)
                    {
                        m_CoinSpawners[spawnerIterator].SetPaused(false);
                    }
                }
            }
        }

        public void StartGameTimer(bool unpaused = true)
        {
            if (m_GameTimerStarted) 
                return;
            
            m_GameTimeLeft = m_WinningCondition.TimeLimitForGame;
            m_GameTimerStarted = true;
            if (!m_UIServer.SkipShowRemainingTimeOnRoundIntro)
                m_UIServer.GameTimer.ShowGameTimer(true);

            PauseGameTimer(!unpaused);
        }

        public void PauseGameTimer(bool paused)
        {
            m_TimerPaused = paused;
        }

        protected virtual void OnGameTimerFinished()
        {
            m_UIServer.GameTimer.ShowGameTimer(false);
            m_UIServer.ExitRound();
            m_UIServer.ShowTimesUp();
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

            DOTween.Sequence().AppendInterval(1.0f).AppendCallback(FinishCurrentRound);
        }

        protected virtual IEnumerator LoadStartGameLevel()
        {
            yield return null;
        }

        private IEnumerator OnEnterIntroToGame(FSMState fromState)
        {
            yield return LoadStartGameLevel();

            m_CurrentRound = 0;
            m_GameTimeLeft = 0;
            

            if (SceneContext.Config.Minigame.UseGyro && 
                SceneContext.GameRules.GetWinningCondition(SceneContext.Config.Mode).CalibrateGyroOnIntroToGame &&
                CurrentRound == 0)
            {
                yield return StartCoroutine(CalibrateGyro());
            }
            
            if (SceneContext.MiniGame.GameType == GameType.Minigame)
            {
                m_PlayerManager.ForEach<ServerPlayer>((p) =>
                {
                    p.PlayerData.Statistics.Init(p.Guid);
                });
                
                m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.INTRO);
                
                if (!FranticsSettings.FlowConfig.SkipGameIntro)
                {
                    yield return m_UIServer.GameIntroBanner();
                }
            }

            yield return OnGameIntroFinished();
        }

        private void OnExitIntroToGame(FSMState toState)
        {
            KNEvents.Instance.Raise(new GameplayEndIntroToGameEvent()
            {
                ToState = toState
            });
        }

        protected virtual IEnumerator OnGameIntroFinished()
        {
            // Only do this for Minigames
            if (SceneContext.MiniGame.GameType == GameType.Minigame)
            {
                if (!SceneContext.Config.IsTutorial)
                {
                    yield return StartCoroutine(FoxIntroGame());
                    ChangeState(EGenericGameStates.INTRO_TO_ROUND);
                }
                else
                {
                    if (m_UsingNewPracticeFlow)
                    {
                        ChangeState(EGenericGameStates.PRACTICE);
                    }
                    else
                    {
                        ChangeState(EGenericGameStates.INTRO_TO_ROUND);
                    }
                }
            }
        }

        public virtual IEnumerator FoxIntroGame()
        {
            yield return null;
        }

        #region Practice State

        protected virtual IEnumerator OnEnterPractice(FSMState fromState)
        {
            SceneContext.Tutorial.StartTutorial();
            yield return null;
        }

        protected virtual void OnPracticeUpdate()
        {
        }

        protected virtual void OnExitPractice(FSMState toState)
        {
            SceneContext.ServerUI.HidePracticeSign();
        }

        protected virtual void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
        {
            SceneContext.Fox.gameObject.SetActive(SceneContext.GameRules.FoxAfterTutorial);
            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
        }

        #endregion // ! Practice State

        #region Intro Round State

        protected virtual IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            D.CoreLog($"OnEnterIntroToRound - fromState: {(fromState != null ? fromState.name.ToString() : "NULL")}, time: {Time.time}");
            
            SceneContext.PlayerManager.ForEach<ServerPlayer>((p) =>
            {
                p.BaseClientState.GyroInputEnabled = false;
            });
            
            m_CurrentRound++;

            if (SceneContext.Config.Minigame.UseGyro)
            {
                if ((m_WinningCondition.CalibrateGyroOnIntroToFirstRound && CurrentRound == 1) ||
                     m_WinningCondition.CalibrateGyroOnIntroToEveryRound)
                {
                    yield return StartCoroutine(CalibrateGyro());
                }
            }

            if (m_WinningCondition.IsTimeLimitRounds)
            {
                m_GameTimeLeft = m_WinningCondition.TimeLimitForRound;
                if (!m_UIServer.SkipShowRemainingTimeOnRoundIntro)
                    m_UIServer.GameTimer.ShowGameTimer(true);

                m_GameTimerStarted = true;
            }

            if (m_WinningCondition.IsTimeLimitGame && m_CurrentRound == m_WinningCondition.RoundCount && !m_WinningCondition.StartGameTimerManually)
            {
                StartGameTimer(false);
            }

            
            if (!FranticsSettings.FlowConfig.SkipGameIntro && !(m_WinningCondition.SkipIntroInFirstRound && CurrentRound <= 1))
            {
                yield return m_UIServer.EnterIntroRound();
            }
            m_CanSabotageInRound = CanSabotageTutorialCheck;
            OnRoundIntroFinished();
        }

        // Used to notify listeners that we transitioned to a new state
        protected virtual void OnExitIntroToRound(FSMState toState)
        {
            if (SceneContext.Config.IsTutorial &&
                SceneContext.MiniGame.GameType == GameType.Minigame &&
                CurrentRound == 1)
            {
                // We are in the first round in the tutorial
                if (!m_UsingNewPracticeFlow)
                    SceneContext.Tutorial.StartTutorial();
                
                if (SceneContext.GameRules.PauseCoinSpawnersInTutorial)
                {
                    PauseCoinSpawners();
                }

            }
            else
            {
                KNEvents.Instance.Raise(new GameplayEndIntroToRoundEvent()
                {
                    ToState = toState
                });
            }
        }

        public virtual void OnRoundIntroFinished()
        {
            if (UsingGameTime && !m_WinningCondition.StartGameTimerManually && !m_UIServer.SkipShowRemainingTimeOnRoundIntro)
            {
                PauseGameTimer(false);
            }
        }

        #endregion // ! Intro Round State

        #region Pre Round State

        protected virtual IEnumerator OnEnterPreRound(FSMState fromState)
        {
            yield return null;
        }

        // Used to notify listeners that we transitioned to a new state
        protected virtual void OnExitPreRound(FSMState toState)
        {
        
        }

        #endregion // ! Pre Round State

        #region Round State

        protected virtual IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return m_UIServer.EnterRound();
            SceneContext.PlayerManager.ForEach<ServerPlayer>((p) =>
            {
                p.BaseClientState.GyroInputEnabled = true;
            });
            
            KNEvents.Instance.Raise(new RoundStartEvent());
        }

        // Called when the state is updated
        protected virtual void OnRoundUpdate()
        {
            if (DebugControls.Instance != null)
            {
                DebugControls.Instance.GameTimePassed = GameTimePassed;
            }

            if (SceneContext.GameRules.SabotagesEnabled && !m_CanSabotageInRound && Time.frameCount % 10 == 0) // Only query every X frames to avoid flooding this function
            {
                bool previous = m_CanSabotageInRound;
                m_CanSabotageInRound = CanSabotageTutorialCheck;
                if (!previous && m_CanSabotageInRound) // When enabling the sabotages, check that there is somebody to sabotage and play the sabotage tutorial if a player is down
                {
                    if (SceneContext.PlayerManager.AlivePlayers.Count > 1)
                    {
                        if (SceneContext.PlayerManager.Players.Any((p)    => !p.IsAlive))
                            StartCoroutine(SceneContext.Tutorial.PlaySabotageAnimation());
                    }
                }
            }
        }

        // Used to notify listeners that we transitioned to a new state
        protected virtual void OnExitRound(FSMState toState)
        {
            KNEvents.Instance.Raise(new RoundEndEvent());

            if (SceneContext.MiniGame.GameType == GameType.Minigame && SceneContext.GameRules.SabotagesEnabled && SceneContext.Tutorial.IsShowingSabotageTutorial && !SceneContext.Tutorial.IsPlayingAnyAnimation)
            {
                SceneContext.Tutorial.StopSabotageTutorial();
            }
        }

        #endregion // ! Round State

        #region Result Round State

        protected virtual IEnumerator OnEnterResultRound(FSMState fromState)
        {
            KNEvents.Instance.Raise(new OnRoundResultsStartedEvent());
            for (int i = 0; i < m_PlayerManager.PlayerCount; ++i)
            {
                m_PlayerManager.Players[i].RemoveAllSabotages();
            }

            // If we are not the last round or if it's the last round and the game timer is not reached yet
            if ((!IsLastRound && m_WinningCondition.TimeLimitForRound == 0) || 
                (IsLastRound && GameTimeLeft > 0) || 
                (m_WinningCondition.TimeLimitForGame == 0 && m_WinningCondition.TimeLimitForRound == 0))
                yield return m_UIServer.ExitRound();
            
            m_PlayerManager.SwitchPlayersToRoundResult();

            if (SceneContext.Tutorial != null && SceneContext.Tutorial.IsPlayingAnyAnimation)
            {
                yield return new WaitWhile(() => SceneContext.Tutorial.IsPlayingAnyAnimation);
            }
            
            if (SceneContext.GameRules.RoundResultDuration != 0)
            {
                float dur = SceneContext.GameRules.RoundResultDuration;
                var winners = ScoringManager.Instance.GetRoundWiners(SceneContext.GameState.CurrentRound);
                if (winners.Count == 0)
                {
                    dur -= 1.25f;
                }

                StartCoroutine(PlayCrowdCelebration(dur));
                yield return new WaitForSeconds(dur);
            }

            if (m_UIServer != null)
            {
                TimeManager.Instance.StartSlowMo(0.1f);
                if (IsLastRound)
                {
                    m_UIServer.GameTimer.ShowGameTimer(false);
                    PauseGameTimer(true);
                }

                // Show the result
                yield return StartCoroutine(m_UIServer.ShowRoundResults(IsLastRound));
                while (TimeManager.Instance.IsPaused)
                {
                    yield return null;
                }

                //give it time to really finish
                yield return null;
                
                TimeManager.Instance.StopSlowMo();
            }

            OnRoundResultScreenFinished();
        }

        private void OnResultRound(GameplayRoundEndEvent e)
        {
            m_PlayerManager.HidePlayersSabotage();
            m_PlayerWinnersIndex = e.PlayerWinnersIndex.ToList();
            ChangeState(EGenericGameStates.ROUND_RESULT);
        }

        private IEnumerator PlayCrowdCelebration(float duration)
        {
            if (duration <= 0)
                yield break;

            AudioList.Sounds sfx = ScoringManager.Instance.GetRoundWiners(SceneContext.GameState.CurrentRound).Count > 0 ? 
                AudioList.Sounds.GEN_CROWDCHEER : 
                AudioList.Sounds.GEN_CROWDBOO; 

            m_CelebrationSound = AudioClipHandle.ReleaseHandle(m_CelebrationSound);
            m_CelebrationSound = AudioHelper.PlayAudio(sfx);
            yield return new WaitForSeconds(duration - 0.25f);
            AudioHelper.StopAudio(m_CelebrationSound, 0.5f, false);
        }

        private void OnRoundResultScreenFinished()
        {
            if (IsLastRound)
            {
                if (m_WinningCondition.IsTimeLimitGame)
                {
                    m_UIServer.GameTimer.ShowGameTimer(false);
                    PauseGameTimer(true);
                }
                
                ChangeState(EGenericGameStates.GAME_RESULT);
            }
            else
            {
                if (!FlowManager.Instance.RestartInProgress)
                {
                    if (CanStartAuction)
                    {
                        FlowManager.Instance.StartIntermezzoBetweenRound(EssentialSceneNames.SCENE_AUCTION, SceneContext);
                        StartCoroutine(DisableDelayed(1.0f));
                    }
                    else
                        OnRoundReset();
                }
            }
        }

        private void OnMinigameAuctionFinished(InminigameAuctionFinishedEvent e)
        {
            OnRoundReset();
        }

        protected virtual void OnRoundReset()
        {
            KNEvents.Instance.Raise(new GameplayRoundResetEvent());
        }

        #endregion // ! Result Round State

        public void FinishCurrentRound()
        {
            if (!CanFinishRound)
            {
                D.CoreWarning("Can't finish current round. Round is already finished!");
                return;
            }

            OnFinishCurrentRound();
            PauseGameTimer(true);

            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());

            m_PlayerWinnersIndex = ScoringManager.Instance.GetRoundWinningPlayerIndexes(CurrentRound);

            for (int i = 0; i < m_PlayerManager.PlayerCount; i++)
            {
                ServerPlayer player = m_PlayerManager.Players[i];

                player.BaseClientState.PointEarnedInRound = (byte)player.PlayerData.GetPersistantPointsForRound(CurrentRound);
                if (player.BaseClientState.PointEarnedInRound > 0)
                {
                    player.BaseClientState.UIState = UIClientStates.WIN_ROUND;
                }
                else
                {
                    player.BaseClientState.UIState = UIClientStates.LOSE_ROUND;
                }
            }

            ChangeState(EGenericGameStates.ROUND_RESULT);
        }

        protected virtual void OnFinishCurrentRound()
        {
        }

        private void OnResultGame(GameplayResultEvent e)
        {
            // The result of an intermezzo on top (its sender's scene) is not the one of the level under it.
            if (e.sender != null && e.sender.GetComponentInParent<ServerSceneContext>(true) != SceneContext)
                return;

            m_PlayerWinnersIndex = e.PlayerWinnersIndex.ToList();
            ChangeState(EGenericGameStates.GAME_RESULT);
        }

        #region Result Game State

        protected virtual IEnumerator OnEnterResultGame(FSMState fromState)
        {
            KNEvents.Instance.Raise(new GameplayEnterResultEvent());

            yield return null;

            if (m_DisableResultScreen)
            {
                FlowManager.Instance.CompleteLevel(SceneContext.LevelName, null, false);
                yield break;
            }

            List<string> winners = ScoringManager.Instance.ComputeResults(1);

            yield return StartCoroutine(m_UIServer.ShowGameResults());

            // send result to Flow Manager
            FlowManager.Instance.CompleteLevel(SceneContext.LevelName, winners, false);
        }

        #endregion // ! Result Game State

        #region Disable State

        private void OnEnterDisableGame(FSMState fromState)
        {
            SceneContext.cachedGameObject.SetActive(false);

            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.DISABLE_GAME);
        }

        private void OnExitDisableGame(FSMState toState)
        {
            SceneContext.cachedGameObject.SetActive(true);
        }

        private IEnumerator DisableDelayed(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            ChangeState(EGenericGameStates.DISABLE_GAME);
        }

        #endregion // ! Disable State

        protected override void OnEnable()
        {
            base.OnEnable();

            if (m_IsGameStarted)
            {
                PlayMusic();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (m_CelebrationSound != null)
            {
                AudioHelper.StopAudio(m_CelebrationSound, 0f, false);
            }
        }

        private void DBG_PrintClientInfo()
        {
            D.CoreLog($"##### CLIENTS INFO #####" +
                $"\nserverPlayers\t({m_PlayerManager.PlayerCount}): {string.Join(", ", m_PlayerManager.Players.Select(p => p.Guid).ToArray())}" +
                $"\nplayerDatas\t({MyNetworkManager.Instance.GetPlayers(true, true).Count}): {string.Join(", ", MyNetworkManager.Instance.GetPlayers(true, true).Select(p => p.Guid).ToArray())}" +
                $"\nactiveDatas\t({m_PlayerManager.IngamePlayerDatasCount}): {string.Join(", ", MyNetworkManager.Instance.GetIngamePlayers().Select(p => p.Guid).ToArray())}" +
                $"\nclientStates\t({SceneContext.GenericServersideClientStateManager.GetAllStates<BaseClientState>().Count}): {string.Join(", ", SceneContext.GenericServersideClientStateManager.GetAllStates<BaseClientState>().Select(s => s.Key).ToArray())}"
                );
        }
    }
}
