/*
 * Drives the Heavy level through the generic state machine. OnStartLevel picks the first layout
 * and enters INTRO_TO_GAME. The round intro boosts players, activates balls and runs the cameras,
 * and OnRoundIntroFinished grants the starting points before entering ROUND. During a round,
 * HeavyGoal raises Heavy_PlayerScoredAgainst, and this class closes gates and ends the round once
 * nobody has points left. RoundTimerFinished is shared with HeavyGoal so goals stop counting after
 * the timer.
 */
using Frantics.Core;
using GalvoNor;
using LansaRex.Trophies;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyGameState : GameStateBase, IHeavySceneContextInjector
    {
        public HeavySceneContext HeavySceneContext { get; set; }

        /// <summary>
        /// Set when the game timer ends and cleared on round reset; HeavyGoal ignores goals while
        /// it is true.
        /// </summary>
        public bool RoundTimerFinished { get; private set; }

        /// <summary>
        /// Seconds between the lever sound and the claw sound in FoxIntroGame.
        /// </summary>
        [SerializeField]
        private float m_DropBallDelay = 1f;

        [SerializeField]
        private RoundLayouts m_RoundLayouts;

        [SerializeField]
        private Transform m_GameCameraFocusPoint;

        [SerializeField]
        private Animator m_LeverAnimator;
        /// <summary>
        /// Never reset, so the fox interrupt sound plays at most once for this object's lifetime,
        /// across all rounds.
        /// </summary>
        private bool m_FirstTimeConditionInterrupt;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
            KNEvents.Instance.AddListener<Heavy_PlayerScoredAgainst>(OnPlayerScoredAgainst);
            m_UsingNewPracticeFlow = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Heavy_PlayerScoredAgainst>(OnPlayerScoredAgainst);
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            // NextRound advances through the layouts; OnRoundReset calls it again, so each round
            // takes the next layout.
            var roundLayout = m_RoundLayouts.NextRound();
            var playerCountDependentLayout = roundLayout.GetComponent<HeavyPlayerCountDependentLayouts>();
            if (playerCountDependentLayout != null)
            {
                playerCountDependentLayout.Activate(m_PlayerManager.PlayerCount);
            }

            // In fast play FoxIntroGame does nothing, so the intro camera is switched on here
            // instantly with a time of 0.
            if (ServerPrefs.Instance.FastPlay)
            {
                HeavyCameraController cameraController = (HeavyCameraController)HeavySceneContext.CameraController;
                cameraController.ActivateIntroCamera(0f);
            }

            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }

        protected override IEnumerator OnGameIntroFinished()
        {
            m_PlayerManager.ChangeAllPlayerState(HeavyPlayer.EPlayerState.IDLE);
            return base.OnGameIntroFinished();
        }

        /// <summary>
        /// Order: boost players, optionally move goalkeepers to the top, activate balls, wait half
        /// a second, start the intro camera over 1 second, and focus. Then unmute zones, play the
        /// tutorial animation in round 0 of a tutorial only, and run the base intro.
        /// </summary>
        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            m_PlayerManager.ApplyAllPlayersBoost(true);
            if (HeavyRules.Instance.PlaceGoalkeeperOnTop)
            {
                ((HeavyPlayerManager)m_PlayerManager).MoveGoalkeeperPlayersToTop();
            }

            HeavyCameraController cameraController = (HeavyCameraController)HeavySceneContext.CameraController;

            ((HeavyPlayerManager)m_PlayerManager).ActivateBalls();

            yield return new WaitForSeconds(0.5f);

            cameraController.ActivateIntroCamera(1f);

            HeavySceneContext.CameraEffectsController.FocusOnTarget(m_GameCameraFocusPoint);

            this.m_PlayerManager.Players.ForEach(p=>(p as HeavyPlayer).PlayerZone.Unmute());
            
            if (SceneContext.Config.IsTutorial && CurrentRound == 0) yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation();

            yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
        }

        /// <summary>
        /// Gives each player InitialScore points for the current round through
        /// OnPlayerGainedPointsEvent; nothing happens when InitialScore is zero or negative. These
        /// points are the hearts goal owners lose.
        /// </summary>
        public void AddInitialPoints()
        {
            if (HeavyRules.Instance.InitialScore > 0)
            {
                for (int i = 0; i < m_PlayerManager.PlayerCount; i++)
                {
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                    {
                        PlayerIndex = m_PlayerManager.Players[i].PlayerID,
                        Addition = HeavyRules.Instance.InitialScore,
                        RoundNumber = HeavySceneContext.GameState.CurrentRound
                    });
                }
            }
        }

        /// <summary>
        /// Points are granted before the switch to ROUND, so OnPlayerScoredAgainst, which only acts
        /// in ROUND, sees them.
        /// </summary>
        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            AddInitialPoints();
            ChangeState(EGenericGameStates.ROUND);
        }

        protected override void OnRoundReset()
        {
            // Cleared before anything else so goals count again in the next round.
            RoundTimerFinished = false;

            base.OnRoundReset();

            ((HeavySceneContext)SceneContext).PoolManager.PullBackAllRentedObjects();

            m_PlayerManager.ResetPlayers();

            KNEvents.Instance.Raise(new Heavy_RoundResetEvent()
            {
                RoundNumber = CurrentRound
            });

            var roundLayout = m_RoundLayouts.NextRound();
            var playerCountDependentLayout = roundLayout.GetComponent<HeavyPlayerCountDependentLayouts>();
            if (playerCountDependentLayout != null)
            {
                playerCountDependentLayout.Activate(m_PlayerManager.PlayerCount);
            }



            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            // The base round entry completes before the balls and camera are set up for play.
            yield return base.OnEnterRound(fromState);

            ((HeavyPlayerManager)m_PlayerManager).RoundStarted();

            KNEvents.Instance.Raise(new Heavy_MainGameStart());

            SetRoundCamera();
        }

        /// <summary>
        /// Uses the camera module found in the active round layout when it has one; otherwise the
        /// default main module is used.
        /// </summary>
        public void SetRoundCamera()
        {
            HeavySceneContext.CameraEffectsController.FocusOnTarget(m_GameCameraFocusPoint);

            var baseCameraModule = m_RoundLayouts.GetCurrentActiveRoundLayout().GetComponentInChildren<LansaRex.CameraSystem.BaseCameraModule>();
            if (baseCameraModule != null)
            {
                ((HeavyCameraController)HeavySceneContext.CameraController).SetRoundCamera(baseCameraModule);
            }
            else
            {
                ((HeavyCameraController)HeavySceneContext.CameraController).SwitchToDefaultMainModule();
            }
        }

        protected override void OnGameTimerFinished()
        {
            // The flag is set before players are notified and the base handles the timer, so any
            // goal during that handling is already ignored.
            RoundTimerFinished = true;

            m_PlayerManager.UpdateAllPlayers<HeavyPlayer>(p => p.NotifyRoundEnded());

            base.OnGameTimerFinished();
        }

        protected override IEnumerator OnEnterResultRound(FSMState fromState)
        {
            ((HeavyPlayerManager)m_PlayerManager).RoundEnded();

            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        protected override IEnumerator OnEnterResultGame(FSMState fromState)
        {
            // Hides the score hearts before the base shows the game results.
            SceneContext.PlayerManager.UpdateAllPlayers<HeavyPlayer>(p => p.ShowScoreHearts(false));

            return base.OnEnterResultGame(fromState);
        }

        /// <summary>
        /// Acts only in ROUND and only when starting points are used. Every player with no points
        /// left this round has their gate closed. The round ends only when no player has points.
        /// Example: with points 2, 0 and 0, two gates close and play goes on; it ends when the last
        /// player reaches 0.
        /// </summary>
        private void OnPlayerScoredAgainst(Heavy_PlayerScoredAgainst e)
        {
            if (CurrentState != EGenericGameStates.ROUND) return;

            if (HeavyRules.Instance.InitialScore > 0)
            {
                bool hasStillHearts = false;

                for (int i = 0; i < m_PlayerManager.PlayerCount; i++)
                {
                    if (m_PlayerManager.Players[i].PlayerData.GetPersistantPointsForRound(CurrentRound) > 0)
                    {
                        hasStillHearts = true;
                    }
                    else
                    {
                        ((HeavyPlayer)m_PlayerManager.Players[i]).PlayerZone.CloseGate();
                        // Plays the interrupt sound the first time any gate closes outside a
                        // tutorial.
                        if (!SceneContext.Config.IsTutorial && !m_FirstTimeConditionInterrupt)
                        {
                            m_FirstTimeConditionInterrupt = true;
                            AudioHelper.PlayAudio(AudioList.Sounds.HEAVY_FOX_INTERRUPT);
                        }
                        
                    }
                }

                if (!hasStillHearts)
                {
                    FinishCurrentRound();
                }
            }
        }

        /// <summary>
        /// Skipped entirely in fast play. Otherwise it switches to the fox camera, waits 0.2 s,
        /// starts the fox clip without waiting for it, and pulls both levers. It then plays the
        /// lever sound 1.4 s later and the claw sound after m_DropBallDelay.
        /// </summary>
        public override IEnumerator FoxIntroGame()
        {
            if (!ServerPrefs.Instance.FastPlay)
            {
                HeavyCameraController cameraController = (HeavyCameraController)HeavySceneContext.CameraController;
                cameraController.ActivateFoxCamera();
                HeavySceneContext.CameraEffectsController.FocusOnTarget(SceneContext.Fox.FoxAnimator.transform);

                yield return new WaitForSeconds(0.2f);
                StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntro"));
                SceneContext.Fox.FoxAnimator.SetTrigger("Pull Lever");
                m_LeverAnimator.SetTrigger("Pull Lever");
                yield return new WaitForSeconds(1.4f);
                AudioHelper.PlayAudio(AudioList.Sounds.HEAVY_PULLINGLEVER);
                yield return new WaitForSeconds(m_DropBallDelay);
                AudioHelper.PlayAudio(AudioList.Sounds.HEAVY_CLAW);
            }
        }
    }
}
