/*
 * Drives the Flap match flow on the generic game state machine. Level start and each round reset
 * pick the next layout, activate one random FlapLevel in it, give its spawn manager to the player
 * manager, reset players and enter an intro state. Intros play a fox clip and then move the camera
 * to the tracking view. When the intro finishes, the confetti gun fires, the level starts and a
 * RoundStarted event is raised. During a round, the level is updated only after an initial delay.
 * It also hands out distinct burst sounds and counts trap activations for a trophy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Frantics.TheFox;
using Frantics.Core;
using GalvoNor;
using LansaRex.Trophies;

namespace Frantics.Flap
{
	public class FlapGameState : GameStateBase, IFlapSceneContextInjector
	{
		public FlapSceneContext FlapSceneContext { get; set; }

		[SerializeField]
		private RoundLayouts m_RoundLayouts;

		private bool m_SkippedFirstFoxIntro = false;
		private FlapLevel m_CurrentLevel = null;
		private int m_TrapsActivated = 0;

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			m_UsingNewPracticeFlow = true;
		}

		private void ChooseNextLevel()
		{
			// The previous level is told the round ended before its layout's levels are switched.
			if(m_CurrentLevel != null)
			{
				m_CurrentLevel.OnRoundEnded();
			}

			GameObject currentLayout = m_RoundLayouts.NextRound();

			// Includes inactive children, so every level in the layout is a candidate; the layout
			// needs at least one.
			FlapLevel[] levels = currentLayout.GetComponentsInChildren<FlapLevel>(true);
			m_CurrentLevel = levels[Random.Range(0, levels.Length)];

			for (int i = 0; i < levels.Length; ++i)
			{
				// Leaves only the chosen level active and turns off its siblings.
				levels[i].cachedGameObject.SetActive(levels[i] == m_CurrentLevel);
			}

			FlapPlayerManager playerManager = FlapSceneContext.PlayerManager as FlapPlayerManager;
			playerManager.PlayerSpawnManager = m_CurrentLevel.SpawnManager;
			FlapSceneContext.PlayerManager.ResetPlayers();
		}

		protected override void OnRoundReset()
		{
			base.OnRoundReset();
			// Trap activations are counted per round.
			m_TrapsActivated = 0;

			//Fire event
			KNEvents.Instance.Raise(new FlapRoundEvent
			{
				State = FlapRoundEvent.EState.RoundEnded
			});

			ChooseNextLevel();
			ChangeState(EGenericGameStates.INTRO_TO_ROUND);
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();

			ChooseNextLevel();

			//After level has been chosen, can setup tutorial which relies on things from level
			if(FlapSceneContext.Config.IsTutorial)
			{
				FlapSceneContext.SpecificTutorial.SetupTutorial();
			}

			ChangeState(EGenericGameStates.INTRO_TO_GAME);

			//Assign Sounds to all players
			List<AudioList.Sounds> possibleBurstSounds = new List<AudioList.Sounds>() { AudioList.Sounds.FLAP_JETBURST_01, AudioList.Sounds.FLAP_JETBURST_02, AudioList.Sounds.FLAP_JETBURST_03, AudioList.Sounds.FLAP_JETBURST_04 };

			for (int i = 0; i < m_PlayerManager.Players.Count; i++)
			{
				if(possibleBurstSounds.Count > 0)
				{
					int randomSoundIdx = UnityEngine.Random.Range(0, possibleBurstSounds.Count);
					AudioList.Sounds burstSound = possibleBurstSounds[randomSoundIdx];
					possibleBurstSounds.RemoveAt(randomSoundIdx);
					((FlapPlayer)m_PlayerManager.Players[i]).SetJustBurstSound(burstSound);
				}
			}
		}

		protected override IEnumerator OnEnterIntroToRound(GalvoNor.FSMState fromState)
		{
			D.GameLog(">>> PreRoundStarted >>>");
			m_CurrentLevel.OnPreRoundStarted();
			KNEvents.Instance.Raise(new FlapRoundEvent
			{
				State = FlapRoundEvent.EState.PreRoundStarted
			});

			// Round zero or below gets the full fox intro, and later rounds get the shorter
			// secondary one.
			if(CurrentRound <= 0)
			{
				//The very first round should be played with the sequencer.
				if (SceneContext.Config.IsTutorial)
				{
					yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation();
				}

				yield return StartCoroutine(FoxIntroCoroutine());
			}
			else
			{
				yield return StartCoroutine(FoxSecondaryRoundsCoroutine());
			}

			// The base intro runs only after the fox sequence has finished.
			yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
		}

		protected override void OnPracticeRoundFinishedEvent(Frantics.Core.PracticeRoundEndEvent e)
		{
			base.OnPracticeRoundFinishedEvent(e);

			// Each player moves to the next spawn point with the action-button UI shown but not
			// yet interactable.
			for (int i = 0; i < FlapSceneContext.PlayerManager.PlayerCount; i++)
			{
				Transform spawnpoint = FlapSceneContext.PlayerManager.PlayerSpawnManager.GetNextSpawnPoint();
				FlapSceneContext.PlayerManager.Players[i].cachedTransform.position = spawnpoint.position;
				FlapSceneContext.PlayerManager.Players[i].cachedTransform.rotation = spawnpoint.rotation;
				FlapSceneContext.PlayerManager.Players[i].BaseClientState.UIState = Frantics.UIClient.UIClientStates.ACTION_BUTTON;
				FlapSceneContext.PlayerManager.Players[i].BaseClientState.ActionButtonInteractable = false;
			}
		}

		public override IEnumerator FoxIntroGame()
		{
			return base.FoxIntroGame();
		}

		public IEnumerator FoxIntroCoroutine()
		{
			FlapCameraController cameraController = (FlapCameraController)FlapSceneContext.CameraController;

			// In FastPlay, the clip is started with a random exclamation without waiting.
			// Otherwise, the fox camera loads and the clip is awaited before the camera moves to
			// tracking.
			if (ServerPrefs.Instance.FastPlay) 
			{
				StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntro", SceneContext.Fox.FoxDramaController.GetRandomExclamation(), -1));
			}
			else
			{
				cameraController.LoadFoxCamera(1);
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntro",  AudioList.Sounds.NONE, -1));
			}

			FlapSceneContext.CameraEffectsController.FocusOnTarget(m_CurrentLevel.GetTrackingObjectTransform(), -1);
			cameraController.LoadTrackingCamera(1);
		}

		public IEnumerator FoxSecondaryRoundsCoroutine()
		{
			FlapCameraController cameraController = (FlapCameraController)FlapSceneContext.CameraController;

			if (ServerPrefs.Instance.FastPlay)
			{
				StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxRound", SceneContext.Fox.FoxDramaController.GetRandomExclamation(), -1));
			}
			else
			{
				// Later rounds cut to the fox camera with no transition.
				cameraController.LoadFoxCamera(0);
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxRound", AudioList.Sounds.NONE, -1));
			}
			FlapSceneContext.CameraEffectsController.FocusOnTarget(m_CurrentLevel.GetTrackingObjectTransform(), -1);
			cameraController.LoadTrackingCamera(1);
		}

		public override void OnRoundIntroFinished()
		{
			base.OnRoundIntroFinished();

			FireConfettiGun();

			if (m_CurrentLevel != null)
			{
				m_CurrentLevel.OnRoundStarted();
			}

			KNEvents.Instance.Raise(new FlapRoundEvent
			{
				State = FlapRoundEvent.EState.RoundStarted
			});

			ChangeState(EGenericGameStates.ROUND);
		}

		protected override IEnumerator OnEnterRound(GalvoNor.FSMState fromState)
		{
			yield return base.OnEnterRound(fromState);

			if(!FlapSceneContext.Config.IsTutorial || CurrentRound > 1)
			{
				//We already play the emote in the tutorial, so don't play in tutorial at first round to avoid
				//playing it twice
				StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxGunFire", AudioList.Sounds.NONE, -1));
			}
		}

		private void FireConfettiGun()
		{
			// Confetti fires only if the fox drama controller has a ConfettiGun child.
			ConfettiGun gun = SceneContext.Fox.FoxDramaController.GetComponentInChildren<ConfettiGun>();
			if (gun != null)
			{
				SceneContext.Fox.FoxDramaController.TriggerMainLayer("Fast Shot", FoxState.HoldingGun);
				gun.Shoot();
			}
		}

		protected override void OnRoundUpdate()
		{
			base.OnRoundUpdate();

			// The level does not update until the round state has run longer than
			// InitialDelayBeforeMovingCamera.
			if (CurrentStateTime > FlapRules.Instance.InitialDelayBeforeMovingCamera && m_CurrentLevel != null)
			{
				m_CurrentLevel.OnRoundUpdate();
			}
		}

		protected override IEnumerator OnEnterResultRound(GalvoNor.FSMState state)
		{
			TimeManager.Instance.StopSlowMo();
			yield return StartCoroutine(base.OnEnterResultRound(state));
		}

		protected override IEnumerator OnEnterResultGame(GalvoNor.FSMState fromState)
		{
			m_RoundLayouts.DisableAllLayouts();

			//Just in case some are still alive
			for (int i = 0; i < m_PlayerManager.PlayerCount; i++)
			{
				m_PlayerManager.Players[i].PlayerData.NumberOfLives = 0;
				m_PlayerManager.Players[i].AvatarWidget.VisualizeHearts(true);
				m_PlayerManager.Players[i].AvatarWidget.RemoveSplat();
				m_PlayerManager.Players[i].AvatarWidget.ShowLives = false;
			}

			// This method has no yield, so the layout disabling and lives reset happen when it is
			// called, before the base coroutine starts.
			return base.OnEnterResultGame(fromState);
		}

		public FlapLevel GetCurrentLevel()
		{
			return m_CurrentLevel;
		}

		public void TrapActivated()
		{
			m_TrapsActivated++;

			// Unlocks on exactly the fifth trap in one round, since OnRoundReset clears the count.
			// Further traps do not unlock it again.
			if(m_TrapsActivated == 5)
			{
				FranticsTrophyExtention.UnlockFranticsTrophy(TrophyManager.Instance, TrophiesType.FLAP_ROOKIE);
			}
		}
	}
}
