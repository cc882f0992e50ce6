/*
 * Runs the server side of a chair game through the generic game state machine. LoadStartGameLevel
 * loads the tutorial level or the first level. OnEnterIntroToRound loads the level for the round
 * and resets the players. OnEnterPreRound asks every client to place a mine and collects one
 * MinimapClickMessageEvent per player until all have arrived and ROUND starts. During the round,
 * each AllPlayersTurnIsOver advances m_ActiveTurn until the level's NumberOfTurns is reached, and
 * then EndRound awards points. Practice uses the same turn counter but hands over to the jump
 * tutorial instead of scoring.
 */
using Frantics.Core;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using LansaRex.Trophies;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Frantics.Chair
{
    public class ChairGameState : GameStateBase, IChairSceneContextInjector
    {
        [Header("Scene references")]
        [SerializeField] ChairLevelManager m_LevelManager = null;

        [Header("Configuration")]
        MinimapClickMessageEvent[] m_PlayerMineEvents;
        /// <summary>
        /// Number of finished turns in the current round or practice, reset to 0 when turns start.
        /// </summary>
        int m_ActiveTurn = 0;

        /// <summary>
        /// Cleared when pre-round is left, which ends the ThinkingSounds loop.
        /// </summary>
        bool m_PlayThinkingSounds = true;

        public ChairSceneContext ChairSceneContext { get; set; }
        public ChairLevel CurrentLevel
        {
            get
            {
                if(m_LevelManager == null)
                {
                    D.GameError("No level manager set.");
                    return null;
                }
                return m_LevelManager.CurrentLevel;
            }
        }

        public int ActiveTurn
        {
            get { return m_ActiveTurn; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Injected before anything else so that ChairSceneContext is set for the later state
            // callbacks.
            IChairSceneContextInjectorExtensions.Inject(this, gameObject);
            KNEvents.Instance.AddListener<MinimapClickMessageEvent>(OnPlayerPlaceMine);
            KNEvents.Instance.AddListener<AllPlayersTurnIsOver>(OnAllPlayersTurnIsOver);
            // Coin spawners start paused; OnAllPlayersTurnIsOver pauses them again after each
            // turn.
            PauseCoinSpawners();
            m_UsingNewPracticeFlow = true;
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            foreach(ChairPlayer chairPlayer in m_PlayerManager.Players)
            {
                chairPlayer.CreateTurnsLeftInidcator();
            }

            foreach(PlayerAvatarWidget pk in ChairSceneContext.ServerUI.RoundScoreScreen.AvatarWidgets)
            {
                pk.Mode = DisplayMode.ScoreNumberSide;
            }

            if(ServerPrefs.Instance.FastPlay)
            {
                // Fast play skips the fox intro, so the fox is hidden and FoxIntroGame switches
                // straight to the gameplay camera.
                SceneContext.Fox.gameObject.SetActive(false);
            }

            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }

        protected override void OnRoundReset()
        {
            base.OnRoundReset();
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.INTRO);
            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
        }

        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();

            ((ChairPlayerManager)ChairSceneContext.PlayerManager).StartNextRound();
            // Tutorial rounds 0 and 1 skip mine placement and go straight to ROUND; every other
            // round passes through PRE_ROUND first.
            if(ChairSceneContext.Config.IsTutorial && CurrentRound <= 1)
            {
                ChangeState(EGenericGameStates.ROUND);
            }
            else
            {
                ChangeState(EGenericGameStates.PRE_ROUND);
            }
        }

        protected override void OnExitPractice(FSMState toState)
        {
            base.OnExitPractice(toState);
            // Leaving practice loads level 0 again, so the first real round starts on that level.
            m_LevelManager.LoadLevel(0);
        }

        protected override IEnumerator LoadStartGameLevel()
        {
            if (ChairSceneContext.Config.IsTutorial)
            {
                m_LevelManager.LoadTutorialLevel();
            }
            else
            {
                m_LevelManager.LoadLevel(0);
            }

            if (ServerPrefs.Instance.FastPlay)
            {
                ((ChairCameraController)ChairSceneContext.CameraController).SetGamePlayCamera();
            }

            yield return null;
        }

        protected override IEnumerator OnEnterResultRound(FSMState fromState)
        {
            foreach (ChairPlayer player in m_PlayerManager.Players)
            {
                player.ShowTurnsLeftIndicator(false);
            }

            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            // Tutorial round 0 hides the placement barrier and waits for the how-to-win animation
            // before the players are set up.
            if (ChairSceneContext.Config.IsTutorial && CurrentRound == 0)
            {
                CurrentLevel.IsMinePlacementBarrierVisible = false;
                yield return ChairSceneContext.Tutorial.PlayHowToWinTutorialAnimation();
            }

            // Round 0 keeps the level loaded by LoadStartGameLevel; round N loads level index N.
            if (CurrentRound > 0)
            {
                m_LevelManager.LoadLevel(CurrentRound);
            }

            // The spawn manager is taken from the level just loaded and set before ResetPlayers,
            // so the players are reset against that level.
            m_PlayerManager.PlayerSpawnManager = CurrentLevel.WaitingPlayersSpawnManager;
            m_PlayerManager.ResetPlayers();
            m_PlayerManager.ApplyAllPlayersBoost(true);

            m_UIServer.ScoreTableVisible = true;

            yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
        }

        public void StartPractice()
        {
            ((ChairPlayerManager)m_PlayerManager).StartNextRound();

            m_ActiveTurn = 0;
            ((ChairPlayerManager)m_PlayerManager).StartGame();

            foreach (ChairPlayer player in m_PlayerManager.Players)
            {
                player.ShowTurnsLeftIndicator(true);
            }
        }

        protected override IEnumerator OnEnterPreRound(FSMState fromState)
        {
            // Started without waiting; it runs until OnExitPreRound clears m_PlayThinkingSounds.
            StartCoroutine(ThinkingSounds());

            // Allocated before the minimap is sent to clients, so a click that arrives afterwards
            // finds a slot for its player index.
            m_PlayerMineEvents = new MinimapClickMessageEvent[m_PlayerManager.PlayerCount];

            ChairSceneContext.ChairServerUI.SendMinimapToAllClients();

            if (ChairSceneContext.ServerUI.WidgetMode != AvatarWidgetMode.SCORE_TABLE)
            {
                ChairSceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN, AvatarWidgetMode.SCORE_TABLE);
            }

            m_PlayerManager.ChangeAllPlayerState(ChairPlayer.EPlayerState.IDLE);

            m_PlayerManager.UpdateAllClientStatesUI(ChairUIClientStates.MINE_PLACEMENT);
            CurrentLevel.IsMinePlacementBarrierVisible = true;

            // Tutorial round 2 shows the mine placement tutorial instead of the delayed hint, and
            // OnEnterRound stops it under the same condition.
            if (ChairSceneContext.Config.IsTutorial && ChairSceneContext.GameState.CurrentRound == 2)
            {
                ChairSceneContext.SpecificTutorial.StartMinePlacementTutorial();
            }
            else
            {
                StartCoroutine(ShowPlaceMineHintMessage());
            }

            var avatarWidgets = ChairSceneContext.ServerUI.RoundScoreScreen.AvatarWidgets;
            for (int i = 0; i < avatarWidgets.Count; i++)
            {
                avatarWidgets[i].IsWaitingForReady = true;
            }

            // When the timeout completes, control passes to OnPlaceMinesTimeoutCompleted on the
            // player manager; OnExitPreRound cancels the timeout.
            ChairSceneContext.ServerUI.StartActionTimeout(ChairSceneContext.SpecificPlayerManager.OnPlaceMinesTimeoutCompleted);

            yield return null;
        }

        protected override void OnExitPreRound(FSMState toState)
        {
            m_PlayThinkingSounds = false;
            CurrentLevel.IsMinePlacementBarrierVisible = false;
            // Cancelling here keeps the timeout from firing after every player has placed and the
            // state has moved on.
            ChairSceneContext.ServerUI.CancelActionTimeout();
        }

        /// <summary>
        /// Plays one thinking sound per player in turn, each after a random wait scaled by player
        /// count. With 4 players, each wait is 1.01 to 2.2725 s, so a full pass takes about 4 to 9
        /// seconds. The flag is checked only between passes, so a pass already started runs to its
        /// end.
        /// </summary>
        IEnumerator ThinkingSounds()
        {
            while (m_PlayThinkingSounds)
            {
                var players = m_PlayerManager.Players;
                for(int i = 0; i < players.Count; i++)
                {
                    yield return new WaitForPlatypusRealtime(Random.Range(4.04f / players.Count, 9.09f / players.Count));

                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_THINKING, players[i].AvatarInfo.AvatarID);
                }
            }
            yield return null;
        }

        IEnumerator ShowPlaceMineHintMessage()
        {
            // The hint appears only after ShowPlaceMineHintDelay seconds.
            yield return new WaitForSeconds(ChairRules.Instance.ShowPlaceMineHintDelay);
            HintSetup h = new HintSetup { hintText = "CHAIR_PlaceMineText", hintPosition = HintSetup.HintPosition.TOP_CENTER, blurEnabled = false };
            KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent { m_setup = h });
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            // base.OnEnterRound finishes before the tutorial or hint is cleared and turns begin.
            yield return base.OnEnterRound(fromState);

            if (ChairSceneContext.Config.IsTutorial && ChairSceneContext.GameState.CurrentRound == 2)
            {
                ChairSceneContext.SpecificTutorial.StopMinePlacementTutorial();
            }
            else
            {
                KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
            }

            CurrentLevel.ActivateMainCamera();

            StartCoroutine(ShowScoreNumberSideCR());

            // The turn count restarts at 0 for the round before StartGame.
            m_ActiveTurn = 0;
            ((ChairPlayerManager)m_PlayerManager).StartGame();

            foreach (ChairPlayer player in m_PlayerManager.Players)
            {
                player.ShowTurnsLeftIndicator(true);
            }
        }

        /// <summary>
        /// Blanks the avatar widgets one second into the round, then shows the side score number
        /// again one second later.
        /// </summary>
        IEnumerator ShowScoreNumberSideCR()
        {
            yield return new WaitForSeconds(1f);

            var avatarWidget = ChairSceneContext.ServerUI.RoundScoreScreen.AvatarWidgets;
            for (int i = 0; i < avatarWidget.Count; i++)
            {
                avatarWidget[i].Mode = DisplayMode.None;
            }

            yield return new WaitForSeconds(1f);

            for (int i = 0; i < avatarWidget.Count; i++)
            {
                avatarWidget[i].Mode = DisplayMode.ScoreNumberSide;
            }
        }

        /// <summary>
        /// Blanks every client's UI, switches to the end camera and waits EndCameraWaitTime. It
        /// then raises a points event for each player whose CurrentPoints is positive; for example,
        /// 3 points with a multiplier of 2 adds 6. Players with zero or negative points raise
        /// nothing.
        /// </summary>
        IEnumerator EndRound()
        {
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.EMPTY);

            CurrentLevel.ActivateEndCamera();

            yield return new WaitForSeconds(ChairRules.Instance.EndCameraWaitTime);

            int scoredAnythingCount = 0;
            for (int i = 0; i < m_PlayerManager.Players.Count; i++)
            {
                ChairPlayer chairPlayer = (ChairPlayer)m_PlayerManager.Players[i];
                int points = chairPlayer.CurrentPoints;
                if (points > 0)
                {
                    scoredAnythingCount++;
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent { PlayerIndex = chairPlayer.PlayerID, Addition = points * chairPlayer.ScoreMultiplier, RoundNumber = CurrentRound });
                }
            }

            if (scoredAnythingCount == m_PlayerManager.Players.Count)
            {
                //We got points for every player
                if (m_PlayerManager.Players.Any(p => p.PlayerData.IsControlledByAI == false))
                {
                    //And it wasn't only AI players that included points
                    LansaRex.Trophies.TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.CHAIRS_COMPLETED_ROUND_WITH_SCORE_FOR_EVERYONE);
                }
            }

            if (IsLastRound)
            {
                //We want the players disabled while the score screens are showing
                ((ChairPlayerManager)m_PlayerManager).DisableAllPlayers();
            }

            FinishCurrentRound();
        }

        public override IEnumerator FoxIntroGame()
        {
            // Fast play skips the fox swing and sets the gameplay camera directly.
            if (ServerPrefs.Instance.FastPlay)
            {
                ((ChairCameraController)ChairSceneContext.CameraController).SetGamePlayCamera();
            }
            else
            {
                yield return StartCoroutine(SceneContext.Fox.PlayFoxSwingIntro());
            }
        }

        /// <summary>
        /// Handles a mine placement coming from the network. Only the first click per player in a
        /// pre-round counts, and later ones are ignored. It moves that client to
        /// WAIT_FOR_OTHER_PLAYERS, places the mine at the sent position and clears that player's
        /// waiting flag on the score widget. Once every slot is filled, it moves to ROUND.
        /// </summary>
        void OnPlayerPlaceMine(MinimapClickMessageEvent e)
        {
            Vector2 uiCoords = e.Message.ClickPosition;
            int playerIndex = m_PlayerManager.GetPlayerIndex(e.PlayerGuid);

            if (m_PlayerMineEvents[playerIndex] == null)
            {
                m_PlayerManager.UpdateClientState(e.PlayerGuid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);
                m_PlayerMineEvents[playerIndex] = e;

                m_LevelManager.CurrentLevel.PlaceMine(uiCoords);
                var avatarWidget = ChairSceneContext.ServerUI.RoundScoreScreen.AvatarWidgets;
                for (int i = 0; i < avatarWidget.Count; i++)
                {
                    if(avatarWidget[i].Player.Guid == e.PlayerGuid)
                    {
                        avatarWidget[i].IsWaitingForReady = false;
                        break;
                    }
                }

                // With 3 players, the state changes only on the click that fills the last empty
                // slot, whatever order the clicks arrive in.
                bool allConfirmed = true;
                for (int i = 0; i < m_PlayerMineEvents.Length; i++)
                {
                    if (m_PlayerMineEvents[i] == null)
                    {
                        allConfirmed = false;
                        break;
                    }
                }
                if (allConfirmed)
                {
                    ChangeState(EGenericGameStates.ROUND);
                }
            }
        }

        void OnAllPlayersTurnIsOver(AllPlayersTurnIsOver e)
        {
            // Each event closes one turn. With NumberOfTurns 3, the first and second events start
            // turns 2 and 3. The third makes m_ActiveTurn 3, which ends the round or, in practice,
            // starts the jump tutorial.
            m_ActiveTurn++;
            PauseCoinSpawners();
            if (m_ActiveTurn < CurrentLevel.NumberOfTurns)
            {
                ((ChairPlayerManager)m_PlayerManager).StartNextTurn();

                // In practice, each new turn also plays the round instruction sound.
                if (CurrentState == EGenericGameStates.PRACTICE)
                {
                    AudioHelper.PlayAudio(AudioList.Sounds.CHAIR_INS_ROUND);
                }
            }
            else if(CurrentState == EGenericGameStates.PRACTICE)
            {
                ChairSceneContext.SpecificTutorial.StartJumpTutorial();
            }
            else
            {
                ((ChairPlayerManager)m_PlayerManager).UpdateAllClientStatesUI(UIClientStates.EMPTY);
                StartCoroutine(EndRound());
            }
        }
    }
}
