using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Hot
{
    /// <summary>
    /// Host-side state machine for Hot. Each round the players first take turns on the assembly
    /// platform, giving each other parts, then drive their vehicles through the round's track; the
    /// order they cross the finish in gives their points, and the round ends when all are through
    /// or the track's time is up.
    /// </summary>
    public class HotGameState : GameStateBase, IHotSceneContextInjector
    {
        [SerializeField]
        private HotTrackManager m_TrackManager;

        /// <summary>
        /// Where the first track of every round starts, just past the assembly platform.
        /// </summary>
        [SerializeField]
        private Transform m_RaceStartPos;

        [SerializeField]
        private HotLightBulbController m_FinishLightbulbs;

        [SerializeField]
        private float m_RaceCountdownDuration = 3f;

        private HotTrackManager.TrackInfo m_CurrentTrackInfo;
        private bool m_IsRacing;
        private float m_RaceTime;
        private int m_FinishedCount;
        private List<int> m_RoundWinners = new List<int>();

        public HotSceneContext HotSceneContext { get; set; }

        public HotTrackManager.TrackInfo CurrentTrackInfo => m_CurrentTrackInfo;

        private HotPlayerManager PlayerManager => HotSceneContext.SpecificPlayerManager;

        private HotCameraController CameraController => (HotCameraController)m_CameraController;

        private IEnumerable<HotPlayer> Players => PlayerManager.Players.Cast<HotPlayer>();

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            // The practice round is the tutorial's race to the garage, ended by PracticeRoundEndEvent.
            m_UsingNewPracticeFlow = true;
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }

        protected override IEnumerator LoadStartGameLevel()
        {
            m_TrackManager.Initialise();
            PlayerManager.InitPlayerLanes();

            // The practice race runs on the tutorial's own stretch; respawns there fall back on its
            // spawn points.
            if (SceneContext.Config.IsTutorial)
            {
                HotSceneContext.SpecificTutorial.SpawnPlayers();
                m_CurrentTrackInfo = new HotTrackManager.TrackInfo { Spawn = HotSceneContext.SpecificTutorial.Spawn };
                CameraController.SwitchToTutorialCamera();
            }

            yield return null;
        }

        #region Assembly

        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            m_IsRacing = false;
            m_FinishLightbulbs.ShowFlashing(false);

            // The vehicles start from the default parts in the first round (the practice round has
            // already handed them out) and keep what they were given in the later rounds.
            if (CurrentRound > 0 || !SceneContext.Config.IsTutorial)
            {
                PlayerManager.InitAssembling(CurrentRound == 0);
            }

            PlayerManager.EnableAllPlayerWidgets(true);
            List<Vector3> widgetPositions = HotSceneContext.SpecificServerUI.GetAssembleWidgetPositions(PlayerManager.PlayerCount);
            foreach (HotPlayer player in Players)
            {
                player.ShowAssembleWidget(widgetPositions[player.PlayerID]);
            }

            CameraController.SwitchToAssembleCamera(HotRules.Instance.AssemblyCameraInterpolationDuration);
            PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

            if (SceneContext.Config.IsTutorial && CurrentRound == 0)
            {
                yield return HotSceneContext.SpecificTutorial.ShowAssemblyTutorial();
            }

            yield return StartCoroutine(base.OnEnterIntroToRound(fromState));

            ChangeState(EGenericGameStates.ROUND);
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);

            PlayerManager.StartAssembleGifting();
        }

        #endregion

        #region Race

        /// <summary>
        /// Called by the player manager once every assembly turn of the round is done.
        /// </summary>
        public void StartRace()
        {
            StartCoroutine(RaceIntro());
        }

        /// <summary>
        /// Lays out the round's track, drives the vehicles from the platform to the start line and
        /// counts down; at GO the gates open and the race is on.
        /// </summary>
        private IEnumerator RaceIntro()
        {
            PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
            m_CurrentTrackInfo = m_TrackManager.EnableTrack(CurrentRound - 1, m_RaceStartPos.position);
            m_TrackManager.EnableInvisibleWall(false);

            CameraController.SwitchToPrepareRaceCamera(HotRules.Instance.PrepareRaceCameraTransitionDuration);
            PlayerManager.MovePlayersToRace(m_CurrentTrackInfo.Spawn);
            PlayerManager.OpenGates(false);
            // The vehicles take about 1.4 seconds to drive to their spawn points.
            yield return new WaitForSeconds(1.5f);

            List<Vector3> widgetPositions = HotSceneContext.SpecificServerUI.GetStartLineWidgetPositions(PlayerManager.PlayerCount);
            foreach (HotPlayer player in Players)
            {
                player.ShowStartLineWidget(widgetPositions[player.PlayerID]);
            }
            PlayerManager.ChangeAllPlayerState(HotPlayer.EPlayerState.START_LINE);

            Vector3 startPos = m_CurrentTrackInfo.Spawn.transform.position;
            CameraController.SwitchToStartLineCamera(startPos, HotRules.Instance.StartLineCameraTransitionDuration);
            float shotDuration = CameraController.PlayStartLineCameraAnimation(CurrentRound - 1);
            yield return new WaitForSeconds(shotDuration + HotRules.Instance.DelayBetweenShowingStartLineWidgetsAndRoundIntro);

            m_UIServer.GetCountdown().ShowCountdownWithSeconds(m_RaceCountdownDuration, CountdownUI.CountdownStyle.GO, string.Empty, true, OnRaceCountdownFinished);
        }

        private void OnRaceCountdownFinished()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.HOT_GO);
            PlayerManager.OpenGates(true);
            m_TrackManager.EnableInvisibleWall(true);
            m_FinishLightbulbs.ShowFlashing(true);

            PlayerManager.ChangeAllPlayerState(HotPlayer.EPlayerState.RACE);
            CameraController.SwitchToRacingCamera(m_CurrentTrackInfo.Spawn.transform.position, HotRules.Instance.RaceCameraInterpolationDuration);

            m_RaceTime = 0f;
            m_FinishedCount = 0;
            m_RoundWinners.Clear();
            m_IsRacing = true;
            D.GameLog("Race " + CurrentRound + " started: " + m_CurrentTrackInfo.TimeAllowed + " seconds allowed");
        }

        /// <summary>
        /// A vehicle whose frame passes the finish is through; the race ends when no one is left
        /// racing or the track's time is up.
        /// </summary>
        protected override void OnRoundUpdate()
        {
            base.OnRoundUpdate();

            if (!m_IsRacing)
            {
                return;
            }

            m_RaceTime += Time.deltaTime;
            Vector3 finishPos = m_CurrentTrackInfo.FinishPos.position;
            CameraController.UpdateTrackedPlayers(PlayerManager.Players, finishPos);

            foreach (HotPlayer player in Players.Where(IsRacing).ToList())
            {
                if (player.Frame.transform.position.x >= finishPos.x)
                {
                    player.HasPassedFinish = true;
                    OnPlayerPassedFinish(player);
                }
            }

            if (!Players.Any(IsRacing) || m_RaceTime >= m_CurrentTrackInfo.TimeAllowed)
            {
                m_IsRacing = false;
                StartCoroutine(EndRace());
            }
        }

        private static bool IsRacing(HotPlayer player)
        {
            return player.CurrentState == HotPlayer.EPlayerState.RACE;
        }

        /// <summary>
        /// The finishing place scores the number of players behind it (3, 2, 1 and 0 among
        /// four), doubled under the pointy hat; the first one through wins the round.
        /// </summary>
        private void OnPlayerPassedFinish(HotPlayer player)
        {
            m_FinishedCount++;
            byte place = (byte)m_FinishedCount;
            PlayerManager.SetPlacement(player.Guid, place);
            player.ChangeState(HotPlayer.EPlayerState.RACE_FINISH);
            m_FinishLightbulbs.FlashPlayerColor(player.PlayerData.AvatarColor);
            AudioHelper.PlayAudio(place == 1 ? AudioList.Sounds.HOT_WINNING_CHEER : AudioList.Sounds.HOT_CHEER);

            int points = (PlayerManager.PlayerCount - place) * player.ScoreMultiplier;
            D.GameLog("Player " + player.PlayerID + " finished the race in place " + place + ": " + points + " points");
            if (points > 0)
            {
                KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent { PlayerIndex = player.PlayerID, Addition = points, RoundNumber = CurrentRound });
            }
            if (place == 1)
            {
                m_RoundWinners.Add(player.PlayerID);
            }

            KNEvents.Instance.Raise(new Hot_PlayerFinished { PlayerGuid = player.Guid });
        }

        /// <summary>
        /// Whoever is still on the track when time runs out did not finish and stops where it is;
        /// after the finish shot the round's result goes out.
        /// </summary>
        private IEnumerator EndRace()
        {
            foreach (HotPlayer player in Players.Where(IsRacing).ToList())
            {
                D.GameLog("Player " + player.PlayerID + " did not finish the race");
                PlayerManager.SetPlacement(player.Guid, byte.MaxValue);
                player.ChangeState(HotPlayer.EPlayerState.IDLE);
                player.EnablePhysics(false);
            }
            m_FinishLightbulbs.ShowFlashing(false);
            CameraController.SwitchToRaceFinishCamera(m_CurrentTrackInfo.FinishPos.position);

            yield return new WaitForSeconds(HotRules.Instance.RaceResultsCameraTransitionDuration);

            KNEvents.Instance.Raise(new GameplayRoundEndEvent
            {
                PlayerWinnersIndex = m_RoundWinners.ToArray(),
                RoundNumber = CurrentRound
            });
        }

        #endregion

        protected override void OnRoundReset()
        {
            base.OnRoundReset();

            if (!IsLastRound)
            {
                ChangeState(EGenericGameStates.INTRO_TO_ROUND);
            }
        }
    }
}
