/*
 * Drives the bike level through the generic game state machine. Level start poses the fox, idles
 * the players and chooses the opening camera. Intro-to-round plays the fox and tutorial sequences,
 * resets players, sets up the race camera and the follower offset, then hands over to the base
 * intro. Entering the round starts players and delayed fast tracks. Finishing a round disables
 * fast tracks and awards points, and the result phase frames survivors. Round resets re-enter
 * INTRO_TO_ROUND until the last round.
 */
using System.Collections.Generic;
using System.Collections;
using Frantics.Core;
using Frantics.TheFox;
using UnityEngine;
using GalvoNor;

namespace Frantics.Bike
{
    public class BikeGameState : GameStateBase, IBikeSceneContextInjector
    {
        public BikeServerSceneContext BikeSceneContext { get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            m_UsingNewPracticeFlow = true;
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();
            SceneContext.Fox.FoxDramaController.SetAdditiveStates(FoxState.HoldingGun);
            SceneContext.Fox.FoxDramaController.TriggerMainLayer("Breathe", FoxState.HoldingGun);
            SceneContext.Fox.FoxDramaController.GetComponent<FoxItemsAttacher>().Reset();

            m_PlayerManager.ChangeAllPlayerState(BikePlayer.EPlayerState.IDLE);
            // Later rounds outside the tutorial cut instantly to the start line (duration 0);
            // otherwise FastPlay goes straight to the race camera with the default duration.
            if (!BikeSceneContext.Config.IsTutorial && CurrentRound != 0)
            {
				BikeSceneContext.SpecificCameraController.SetStartLineCam(true, 0);
            }
            else if (ServerPrefs.Instance.FastPlay)
            {
				BikeSceneContext.SpecificCameraController.SetRaceCamera(-1);
            }

            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }

		protected override void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
		{
			base.OnPracticeRoundFinishedEvent(e);
            SceneContext.PlayerManager.ForEach<BikePlayer>((p) =>
            {
                // Zeroing all three progress counters keeps practice laps from carrying into
                // scored rounds.
                p.CurrentProgress = 0;
                p.FullProgress = 0;
                p.TrackProgress = 0;
            });
		}


        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            // The fox intro plays only before the first round of a tutorial.
            if (SceneContext.Config.IsTutorial && CurrentRound == 0)
            {
                yield return StartCoroutine(BikeSceneContext.SpecificGameState.FoxIntroGame());
            }

            BikeSceneContext.SpecificPlayerManager.ResetPlayers();
            yield return new WaitForSeconds(0.2f);
            // -1 makes the camera controller use its default transition duration.
            BikeSceneContext.SpecificCameraController.SetRaceCamera(-1);
            yield return new WaitForSeconds(1);
            // The how-to-win animation plays only in the tutorial, where the tutorial is enabled.
            if (SceneContext.Config.IsTutorial)
            {
                yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation();
            }

            //initial camera position and rotation
			BikeSceneContext.SpecificCameraController.SetRaceCamera();
            BikeSceneContext.PlayerManager.UpdateAllClientStatesUI(UIClient.UIClientStates.ACTION_BUTTON);
            
            BikeSceneContext.TrackManager.TrackPercentage = BikeSceneContext.TrackManager.TrackPercentage;
            BikeSceneContext.SpecificCameraController.ResetFOV();
            
            if (CurrentRound == 0)
            {
                // Started without yield, so the fox shot clip plays while the intro continues.
                StartCoroutine(StartFirstRound());
            }

            // A spline direction of (3,5,4) gives x,z (3,4), normalized to (0.6,0.8); with
            // AvatarOffsetMagnitude 2, the offset becomes (1.2,1.6). The height is dropped.
            Vector3 frontDir = (BikeSceneContext.TrackManager.EvaluateSpline(BikeSceneContext.TrackManager.TrackPercentage).direction).normalized;
            
            Vector2 followPos = new Vector2(frontDir.x, frontDir.z).normalized;
            SceneContext.ServerUI.Setting.FollowSetup.FollowerOffset = followPos * BikeRules.Instance.AvatarOffsetMagnitude;
            
            yield return base.OnEnterIntroToRound(fromState);
        }

        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            StartRound();
        }

        public void StartRound()
        {
            // Confetti fires only when round 1 starts, and is skipped when the fox has no
            // ConfettiGun child.
            if (CurrentRound == 1)
            {
                ConfettiGun confettiGun = SceneContext.Fox.FoxDramaController.GetComponentInChildren<ConfettiGun>();
                if (confettiGun != null)
                {
                    SceneContext.Fox.FoxDramaController.TriggerMainLayer("Fast Shot", FoxState.HoldingGun);
                    confettiGun.Shoot();
                }
            }
            ChangeState(EGenericGameStates.ROUND);

			// Fast tracks come on after the rules' delay and are turned off again in
			// OnFinishCurrentRound.
			BikeSceneContext.TrackManager.EnableFastTracksDelay(BikeRules.Instance.FastTrackDelayOnBeginRound);
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);

            BikeSceneContext.SpecificPlayerManager.StartPlayers();

			BikeSceneContext.SpecificCameraController.SetRaceCamera();
		}

		protected override void OnFinishCurrentRound()
		{
			BikeSceneContext.TrackManager.DisableFastTracks();
			base.OnFinishCurrentRound();

            BikeSceneContext.SpecificPlayerManager.AwardPoints();
        }

        protected override IEnumerator OnEnterResultRound(FSMState fromState)
        {
			// The win camera is chosen before the base result sequence runs.
			BikeSceneContext.SpecificCameraController.SetWinningCamera();
            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        public void ResetRound()
        {
			BikeSceneContext.SpecificCameraController.ResetFOV();
            KNEvents.Instance.Raise(new Bike_RoundReset());
            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
        }

        protected override void OnRoundReset()
        {
            base.OnRoundReset();

            // The last round is not reset, so the machine moves on instead of looping back to the
            // intro.
            if (!IsLastRound)
            {
                ResetRound();
            }
        }

        public IEnumerator StartFirstRound()
        {
            yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntroShoot"));
        }

        // Plays intro dialogue
        public override IEnumerator FoxIntroGame()
        {
            SceneContext.Fox.FoxDramaController.SetAdditiveStates(FoxState.HoldingGun);
            SceneContext.Fox.FoxDramaController.TriggerMainLayer("Breathe", FoxState.HoldingGun);

            // FastPlay skips the camera focus and its wait, and plays the intro clip with the
            // silence sound instead.
            if(!ServerPrefs.Instance.FastPlay) {
                BikeSceneContext.SpecificCameraController.FocusOnFox();
                yield return new WaitForSeconds(BikeSceneContext.BikeRules.WaitUntilFoxHaveCameraFocusDelay);
                yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntroRound"));
            }
            else
            {
                yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntroRound", AudioList.Sounds.GEN_SILENCE));
            }
        }
    }
}
