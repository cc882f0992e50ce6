/*
 * Runs one Trappy match on the host by overriding the generic game-state hooks. OnStartLevel goes
 * to the game intro. Each round intro opens the shades and leads to PRE_ROUND, where players place
 * traps through network events. The round moves to ROUND once every player has placed, or when the
 * action timeout fires. ROUND starts the timer, shows a GO countdown and resumes the coin
 * spawners. ResetRound clears the per-round state (the placement lists, the started flag, live
 * missiles, fields and players) and returns to INTRO_TO_ROUND after 0.6 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Frantics;
using Frantics.Core;
using Frantics.UI;
using GalvoNor;
using UnityEngine;

namespace Frantics.Trappy
{
    public class TrappyGameState : Frantics.Core.GameStateBase, ITrappySceneContextInjector
    {
        // Fox
        [SerializeField] [Header("Fox")] private Transform m_FoxPillow;
        [SerializeField] private Transform m_FoxPillowEndPoint;
        [SerializeField] private TrappyFoxIntro m_FoxIntro;
        
        /// <summary>
        /// Read when the round starts: if this player is still in PLACE_TRAP, they get the
        /// vibration countdown and lose one TrapCount. It is nulled each round and set only through
        /// LastTrapPlayerGuid.
        /// </summary>
        private string m_LastTrapPlayerGuid;

        [HeaderAttribute("Game")] [SerializeField]
        private GameObject m_HeatSeekingMissilePrefab;

        [SerializeField] private Transform m_MissileSpawnPoint;

        /// <summary>
        /// Guids that placed a bomb this pre-round. Contains blocks duplicates, and the list's
        /// count is compared with Players.Count to tell when everyone has placed. ResetRound clears
        /// it.
        /// </summary>
        private List<string> m_PlayersPlaceTrap = new List<string>();

        /// <summary>
        /// Same role as m_PlayersPlaceTrap, but for spring traps. It is tracked separately, so one
        /// player can appear in both lists.
        /// </summary>
        private List<string> m_PlayersPlaceSpringTrap = new List<string>();
        /// <summary>
        /// Set once all players have placed a bomb. After that, a bomb event skips the duplicate
        /// check and switches straight to ROUND. ResetRound clears it.
        /// </summary>
        private bool m_TrappyGameStarted;
        /// <summary>
        /// Shown only while in PRE_ROUND. It is collected including inactive objects because the
        /// walls stay hidden the rest of the time.
        /// </summary>
        private List<TrappyWallX> m_NoMineFieldsVisual;
        private bool m_PlacingTrapsEnabled = true;
        private int m_TrapsLeftCount;

        /// <summary>
        /// Every spawned missile is kept so that ResetRound can explode any that are still alive.
        /// </summary>
        private List<TrappyHeatSeekingMissile> m_Missiles = new List<TrappyHeatSeekingMissile>();
        
        public TrappySceneContext Trappy { get; set; }

        public string LastTrapPlayerGuid
        {
            get { return m_LastTrapPlayerGuid; }
            set { m_LastTrapPlayerGuid = value; }
        }

        public int TrapsLeftCount
        {
            get { return m_TrapsLeftCount; }
            // Assign through the property, not the field, so the server UI count refreshes. Trappy
            // must already be set before the first assignment.
            set
            {
                m_TrapsLeftCount = value;
                Trappy
                    .TrappyServerUI.UpdateTrapCount();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            // The true argument includes inactive children, which matters because the walls are
            // switched off outside PRE_ROUND.
            m_NoMineFieldsVisual = SceneContext.cachedGameObject.GetComponentsInChildren<TrappyWallX>(true).ToList();
            // Coins stay paused until OnEnterRound resumes them, and OnEnterPreRound pauses them
            // again.
            PauseCoinSpawners();

            // Practice Mode
            m_UsingNewPracticeFlow = true;
        }
        
        private bool m_PlayThinkingSounds = true;

        protected override void OnStartLevel()
        {
            base.OnStartLevel();
            m_PlayerManager.ChangeAllPlayerState(TrappyPlayer.EPlayerState.IDLE);
            TrapsLeftCount = TrappyRules.Instance.GlobalTrapCount;
            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }
        
        protected override System.Collections.IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            // The how-to-win animation plays only before the first round of a tutorial.
            if (SceneContext.Config.IsTutorial && CurrentRound == 0)
            {
                yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation();
            }

            // Started without yielding, so the shades open while the base round intro runs.
            StartCoroutine(Trappy.FieldsManager.OpenShades(2.0f));
            yield return base.OnEnterIntroToRound(fromState);
        }

        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            // The practice plays in its own state before round 1, so every round places its traps.
            ChangeState(EGenericGameStates.PRE_ROUND);
        }

        /// <summary>
        /// The tutorial's ResetRound at the practice's end goes on to the round intro itself, so
        /// only the fox is set here.
        /// </summary>
        protected override void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
        {
            SceneContext.Fox.gameObject.SetActive(SceneContext.GameRules.FoxAfterTutorial);
        }

        protected override void OnRoundReset()
        {
            // ResetRound calls base.OnRoundReset itself, so the base reset still runs exactly
            // once.
            ResetRound();
        }

        protected override void OnGameTimerFinished()
        {
            // The player manager is told before the base class handles the end of the timer.
            Trappy.SpecificPlayerManager.OnGameTimerFinishedNotify();
            base.OnGameTimerFinished();
        }

        public override System.Collections.IEnumerator FoxIntroGame()
        {
            // FastPlay skips the whole fox intro.
            if (ServerPrefs.Instance.FastPlay)
            {
                yield break;
            }

            yield return m_FoxIntro.PlayFoxIntro(0);
        }

        protected override System.Collections.IEnumerator OnEnterPreRound(FSMState fromState)
        {
            // The trap tutorial plays only until PlayedTrapTutorial is set. Clients are told to
            // look at the TV, and placement setup waits for it to finish.
            if (Trappy.Config.IsTutorial && !Trappy.SpecificTutorial.PlayedTrapTutorial)
            {
                Trappy.PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.LOOK_AT_TV);
                yield return StartCoroutine(Trappy.SpecificTutorial.PlaceTrapsTutorial());
            }

            D.GameLog("OnEnterPlaceTrapsState - fromState: " + (fromState != null ? fromState.name : "NULL"));
            // If not every player places in time, the timeout callback forces ROUND.
            // OnExitPreRound cancels it so it cannot fire later.
            m_UIServer.StartActionTimeout(OnMinePlaceCountdownFinished);
            PauseCoinSpawners();
            // The flag is reset before the coroutine starts. OnExitPreRound clears it, which ends
            // the loop.
            m_PlayThinkingSounds = true;
            StartCoroutine(ThinkingSounds());

            if (Trappy.Config.IsTutorial && CurrentRound == 4)
            {
                // The timer sound plays only in tutorial round 4.
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_INS_TIMER);
            }


            m_NoMineFieldsVisual.ForEach(x =>
            {
                x.gameObject.SetActive(true);
            });
            
            KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent()
            {
                m_setup = new HintSetup()
                {
                        hintText = "TRAPPY_Tutorial_Mine",
                        hintPosition = HintSetup.HintPosition.TOP_CENTER,
                        stayOnScreenTime = 6,
                        blurEnabled = false,
                }
            });

            ((TrappyPlayerManager)m_PlayerManager).HideAllTrapPlacer();
            // The handler ignores every event that arrives outside PRE_ROUND.
            KNEvents.Instance.AddListener<TrappyTrapPositionMessageEvent>(OnPlaceTrapByPlayer);
            m_PlayerManager.ChangeAllPlayerState(TrappyPlayer.EPlayerState.PLACE_TRAP);

            SceneContext.ServerUI.RoundScoreScreen.AvatarWidgets.ForEach(a =>
            {
                a.Mode = DisplayMode.ScoreNumberSide;
            });
            
            foreach (var player in m_PlayerManager.Players)
            {
                // Each avatar shows "waiting" until that player places a bomb or the timeout
                // clears them all.
                ShowReadyStateOnAvatar(player.Guid, true);
            }

            // A zero-second wait still yields for one frame.
            yield return new WaitForSeconds(0);
        }
        
        private void OnMinePlaceCountdownFinished()
        {
            SceneContext.PlayerManager.Players.ForEach(p =>
            {
                ShowReadyStateOnAvatar(p.Guid, false);
            });
            
            // Moves to ROUND even if some players have not placed yet.
            ChangeState(EGenericGameStates.ROUND);
        }
        
        protected override void OnExitPreRound(FSMState toState)
        {
            // Ends ThinkingSounds. The flag is checked only between full passes over the players.
            m_PlayThinkingSounds = false;
            
            D.GameLog("OnExitPlaceTrapsState - toState: " + (toState != null ? toState.name : "NULL"));
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
            m_NoMineFieldsVisual.ForEach(x =>{x.gameObject.SetActive(false);});
            m_UIServer.CancelActionTimeout();
        }

        private IEnumerator ThinkingSounds()
        {
            while (m_PlayThinkingSounds)
            {
                
                var players = m_PlayerManager.Players;
                for (int i = 0; i < players.Count; i++)
                {
                    // Both bounds are divided by the player count, so a full pass over all players
                    // lasts about 4.04–9.09 seconds in total. For example, with 4 players each
                    // wait is 1.01–2.27 seconds. Players is read again at the start of each pass.
                    yield return new WaitForPlatypusRealtime(Random.Range(4.04f / players.Count, 9.09f / players.Count));
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_THINKING, players[i].AvatarInfo.AvatarID);
                }
            }
            yield return null;
        }
        
        IEnumerator StartRound()
        {
            // Waits one frame before hiding the trap placers.
            yield return new WaitForSeconds(0f);
            ((TrappyPlayerManager)SceneContext.PlayerManager).HideAllTrapPlacer();

            // The timer starts here, but OnEnterRound calls PauseGameTimer(false) only after the
            // countdown.
            StartGameTimer();
            m_UIServer.ShowRemainingTimeText(true);
            yield return new WaitForSeconds(1.5f);
            m_UIServer.ShowRemainingTimeText(false);

            float countdownDuration = 1f;
            var countdown = m_UIServer.GetCountdown();
            countdown.ShowCountdownWithSeconds(countdownDuration, CountdownUI.CountdownStyle.GO);

            // Only the last trap player, if still in PLACE_TRAP, gets the vibration countdown.
            // Every other player is switched to the INTRO client state.
            for (int i = 0; i < m_PlayerManager.Players.Count; i++)
            {
                var player = (TrappyPlayer)m_PlayerManager.Players[i];
                if (player.Guid == m_LastTrapPlayerGuid && player.CurrentState == TrappyPlayer.EPlayerState.PLACE_TRAP)
                {
                    StartCoroutine(VibrateCountdown(player.Guid));
                }
                else
                {
                    m_PlayerManager.UpdateClientState(player.Guid,
                        Frantics.UIClient.UIClientStates.INTRO);
                }
            }

            // Waiting the same duration lets the GO countdown finish before OnEnterRound carries
            // on.
            yield return new WaitForSeconds(countdownDuration);
        }

        protected override System.Collections.IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);

            // Nested iterator: OnEnterRound resumes only after StartRound completes.
            yield return StartRound();

            // Applied after the countdown. A last trap player still placing loses one trap.
            if (m_LastTrapPlayerGuid != null)
            {
                var player = m_PlayerManager.GetPlayerFromGuid(m_LastTrapPlayerGuid);
                if (player.CurrentState == TrappyPlayer.EPlayerState.PLACE_TRAP)
                {
                    m_PlayerManager.GetPlayerFromGuid<TrappyPlayer>(m_LastTrapPlayerGuid).TrapCount--;
                }
            }

            // Cleared so that a later round cannot charge the same player again.
            m_LastTrapPlayerGuid = null;

            m_PlayerManager.ChangeAllPlayerState(TrappyPlayer.EPlayerState.GAMEPLAY);

            PauseGameTimer(false);
            ResumeCoinSpawners();

            yield return null;
        }

        protected override void OnExitRound(FSMState toState)
        {
            base.OnExitRound(toState);

            D.GameLog("OnExitROUNDState - toState: " + (toState != null ? toState.name : "NULL"));
            // Going back to PRE_ROUND leaves player states alone, because OnEnterPreRound sets
            // PLACE_TRAP itself.
            if (toState != EGenericGameStates.PRE_ROUND)
            {
                m_PlayerManager.ChangeAllPlayerState(TrappyPlayer.EPlayerState.IDLE);
            }

            ((TrappyPlayerManager)Trappy.PlayerManager).StopSoloCountdown();
            // Spring traps are turned off whenever ROUND is left.
            Trappy.FieldsManager.EnabledSpringTraps(false);
        }

        protected override System.Collections.IEnumerator OnEnterResultGame(FSMState fromState)
        {
            D.GameLog("Enter result game from: " + (fromState != null ? fromState.name : "NULL"));
            Trappy.TrappyServerUI.HideTrapCount();
            yield return StartCoroutine(base.OnEnterResultGame(fromState));
        }

        protected override System.Collections.IEnumerator OnEnterResultRound(FSMState fromState)
        {
            ((TrappyCameraController)Trappy.CameraController).SetWinningCamera(0.5f);
            
            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        private System.Collections.IEnumerator VibrateCountdown(string guid)
        {
            var message = new VibrateMessage();
            // Two identical pulses one second apart, then a third with a different pattern.
            message.Pattern = new[] {0L, 15L};
            Trappy.LevelNetworking.SendToClient(message, guid);
            yield return new WaitForSeconds(1);
            
            // Sends nothing while the app is in the background. The next pulse waits until it
            // returns to the foreground.
            while (LansaRex.AppRunningInBackground.Instance.IsInBackground)
            {
                yield return null;
            }

            message = new VibrateMessage();
            message.Pattern = new[] {0L, 15L};
            Trappy.LevelNetworking.SendToClient(message, guid);
            yield return new WaitForSeconds(1);

            while (LansaRex.AppRunningInBackground.Instance.IsInBackground)
            {
                yield return null;
            }
            
            message = new VibrateMessage();
            message.Pattern = new[] {0L, 100L};
            Trappy.LevelNetworking.SendToClient(message, guid);
        }

        private void OnPlaceTrapByPlayer(TrappyTrapPositionMessageEvent e)
        {
            D.GameLog(string.Concat(new object[] {"OnPlaceTrapByPlayer - playerGuid: ", e.PlayerGuid, " position = {x:", e.Message.x, ",y:", e.Message.y, "}"}));
            
            // Placements are accepted only during PRE_ROUND.
            if (CurrentState != EGenericGameStates.PRE_ROUND)
            {
                return;
            }

            var player = m_PlayerManager.GetPlayerFromGuid<TrappyPlayer>(e.PlayerGuid);

            // BOMB goes through the start logic. Every other trap type is handled as a spring
            // trap.
            if (e.Message.TrapType == TrappyClientState.TrapType.BOMB)
            {
                if (m_TrappyGameStarted)
                {
                    // Once the round has been marked started, a bomb is placed without the
                    // duplicate check and forces ROUND.
                    player.PlaceTrapByPlayer(e);
                    if (CurrentState != EGenericGameStates.ROUND)
                    {
                        ChangeState(EGenericGameStates.ROUND);
                    }
                }
                else
                {
                    // A player's first bomb is accepted and any repeat is ignored. For example,
                    // with 3 players, the third distinct guid makes the counts equal and starts
                    // StartGameDelay.
                    if (!m_PlayersPlaceTrap.Contains(e.PlayerGuid))
                    {
                        player.PlaceTrapByPlayer(e);
                        ShowReadyStateOnAvatar(player.Guid, false);
                        m_PlayersPlaceTrap.Add(e.PlayerGuid);
                        if (m_PlayerManager.Players.Count == m_PlayersPlaceTrap.Count)
                        {
                            m_TrappyGameStarted = true;
                            StartCoroutine(StartGameDelay());
                        }
                    }
                }
            }
            else
            {

                if (!m_PlayersPlaceSpringTrap.Contains(e.PlayerGuid))
                {
                    player.PlaceTrapByPlayer(e);
                    m_PlayersPlaceSpringTrap.Add(e.PlayerGuid);
                    // When every player has placed a spring trap, all players are switched to
                    // placing bombs and ROUND starts at once.
                    if (m_PlayerManager.Players.Count == m_PlayersPlaceSpringTrap.Count)
                    {
                        ((TrappyPlayerManager)m_PlayerManager).SetAllTrapTypeToPlace(TrappyClientState.TrapType.BOMB);
                        ChangeState(EGenericGameStates.ROUND);
                    }
                }

            }
        }

        /// <summary>
        /// Updates the first avatar widget whose player guid matches, and does nothing if none
        /// matches.
        /// </summary>
        private void ShowReadyStateOnAvatar(string guid, bool isWaitingForReady)
        {
            var avatarWidgets = SceneContext.ServerUI.RoundScoreScreen.AvatarWidgets;
            for (int i = 0; i < avatarWidgets.Count; i++)
            {
                if (avatarWidgets[i].Player.Guid == guid)
                {
                    avatarWidgets[i].IsWaitingForReady = isWaitingForReady;
                    break;
                }
            }
        }

        IEnumerator StartGameDelay()
        {
            // Two waits give 1.6 seconds in total before the state is checked.
            yield return new WaitForSeconds(1.5f);

            yield return new WaitForSeconds(0.1f);
            // The timeout or the spring-trap path may already have left PRE_ROUND. Stopping here
            // avoids a second state change.
            if (CurrentState != EGenericGameStates.PRE_ROUND)
            {
                yield break;
            }
            SceneContext.ServerUI.RoundScoreScreen.AvatarWidgets.ForEach(a =>
            {
                a.Mode = DisplayMode.ScoreNumberSide;
            });
            ChangeState(EGenericGameStates.ROUND);
        }
        

        public void ResetRound(bool respawnParticle = false)
        {
            // Order: base reset, camera, trap count and flags, then missiles, fields, placement
            // lists and players, and finally the delayed intro.
            base.OnRoundReset();
            ((TrappyCameraController)Trappy.CameraController).SetGamePlayCamera(0.5f);
            
            TrapsLeftCount = TrappyRules.Instance.GlobalTrapCount;
            m_TrappyGameStarted = false;
            foreach (var m in m_Missiles)
            {
                // Unity's null check skips missiles that have already been destroyed, since
                // Explode destroys the GameObject.
                if (m)
                {
                    m.Explode();
                }
            }

            // Cleared only after the loop, so every listed missile is visited first.
            m_Missiles.Clear();

            Trappy.FieldsManager.Reset();
            m_PlayersPlaceTrap.Clear();
            m_PlayersPlaceSpringTrap.Clear();
            ((TrappyPlayerManager)m_PlayerManager).ResetPlayers(respawnParticle);
            StartCoroutine(DelayedChangeToRoundIntro());
        }

        private IEnumerator DelayedChangeToRoundIntro()
        {
            // Waits 0.6 seconds after the reset before the round intro starts.
            yield return new WaitForSeconds(0.6f);
            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
        }

        protected override void Update()
        {
            base.Update();
        }

        public TrappyHeatSeekingMissile SpawnHeatSeekingMissile(TrappyPlayer trappyPlayer)
        {
            var missile = Instantiate(m_HeatSeekingMissilePrefab, m_MissileSpawnPoint.position, m_MissileSpawnPoint.rotation);

            var missileController = missile.GetComponent<TrappyHeatSeekingMissile>();
            // Init runs before the missile is tracked. The list is used only for cleanup in
            // ResetRound.
            missileController.Init(trappyPlayer);

            m_Missiles.Add(missileController);
            return missileController;
        }

        public void MoveFoxPillowBack()
        {
            // DOTween move to the end point over one second.
            m_FoxPillow.DOMove(m_FoxPillowEndPoint.position, 1f);
        }


    }
}
