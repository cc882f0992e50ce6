/*
 * Runs the round flow of the game on the server. At level start it builds the level, resets
 * players, prepares the height indicator and enters the intro-to-game state. Each round intro
 * readies a coin (round 0) or dynamite (later rounds) and plays fox clips; entering the round then
 * throws it, starts the jumps and sets level items moving. During practice and rounds the
 * indicator follows the movement frame's height. A round ends through AllPlayersLanded or the R
 * key, and OnRoundReset rebuilds the level and returns to intro-to-round.
 */
using Frantics.Core;
using Frantics.TheFox;
using Frantics.UI;
using GalvoNor;
using System.Collections;
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuGameState : GameStateBase, IChuSceneContextInjector
	{
		[SerializeField] 
		private Animator m_FoxAnimator = null;
		
		[SerializeField] 
		private ChuThrownCoin m_ThrownCoin = null;

		[SerializeField] 
		private ChuThrownCoin m_ThrownDynamite = null;

		[SerializeField] 
		private FoxDramaController m_FoxAtTop = null;

		[SerializeField] 
		private FoxDramaController m_FoxAtGround = null;
		
		private ChuThrownCoin m_CurrentThrownThing = null;

		private DistanceIndicator m_DistanceIndicator;

		public ChuServerSceneContext ChuSceneContext { get; set; }
		public bool m_FoxPlayedReaction;

		public DistanceIndicator DistanceIndicator
		{
			get { return m_DistanceIndicator; }
		}
		
		protected override void Awake()
		{
			base.Awake();
			// The state methods below use ChuSceneContext without null checks, so this runs in
			// Awake, before any level or state callback.
			this.Inject(gameObject);
			
			m_UsingNewPracticeFlow = true;
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();

			// A tutorial builds the level for round index 0, otherwise for index 1;
			// InitialiseLevel clamps that index into the per-round start heights.
			ChuSceneContext.LevelManager.InitialiseLevel(SceneContext.Config.IsTutorial ? 0 : 1);
			
			m_PlayerManager.ResetPlayers();

			InitDistanceIndicator();
			
			ChangeState(EGenericGameStates.INTRO_TO_GAME);

			if (ServerPrefs.Instance.FastPlay)
			{
				((ChuCameraController)ChuSceneContext.CameraController).SetStartupCamera();
			}
		}
		
		protected override void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
		{
			// The level is rebuilt and the state changed back to INTRO_TO_ROUND before the base
			// handler runs.
			OnRoundReset();
			
			base.OnPracticeRoundFinishedEvent(e);
		}

		private void InitDistanceIndicator()
		{
			m_DistanceIndicator = m_UIServer.DistanceIndicator;
			// The indicator stays hidden until DelayedStartRound shows it.
			m_DistanceIndicator.SetIndicatorStyle(DistanceIndicator.IndicatorStyle.RIGHT_START_TOP);
			m_DistanceIndicator.gameObject.SetActive(false);

			m_DistanceIndicator.SetIconImages(((ChuServerSpecificAssets)SceneContext.ServerSpecificAssets).TopImage,
				((ChuServerSpecificAssets)SceneContext.ServerSpecificAssets).BottomImage,
				null, null);

			m_DistanceIndicator.ClearAllMarkers();
			// The indicator scale is inverted (0 at the top), so the warning marker sits at 1
			// minus the warning height, e.g. 0.25 gives 0.75.
			m_DistanceIndicator.AddMarkerIcon(((ChuServerSpecificAssets)SceneContext.ServerSpecificAssets).GroundWarningImage, 
				1f - ChuRules.Instance.ShowGroundWarningHeight);             
			m_DistanceIndicator.SetIndicatorPosition(0f);

		}

		protected override void OnPracticeUpdate()
		{
			base.OnRoundUpdate();
			
			// Same inverted mapping as the marker: a normalised height of 0.2 above ground puts
			// the indicator at 0.8.
			m_DistanceIndicator.SetIndicatorPosition(1f 
			                                         - ChuSceneContext.PlayerMovementFrame.NormalisedHeightFromGround);	
		}

		protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
		{
			D.GameLog("ChuGameState OnEnterIntroToRound");
			
			yield return new WaitForSeconds(.1f);
			
			((ChuPlayerManager)m_PlayerManager).ApplyBoosts();

			// The how-to-win animation plays only before the first tutorial round and holds the
			// intro until it ends.
			if (SceneContext.Config.IsTutorial && CurrentRound == 0)
			{
				yield return ChuSceneContext.Tutorial.PlayHowToWinTutorialAnimation();
			}

			// Round index 2 only switches to the startup camera; other rounds play "IntroRound"
			// plus CurrentRound + 1 (round 0 gives "IntroRound1") and then wait 1.65 s.
			if (CurrentRound == 2)
			{
				((ChuCameraController)ChuSceneContext.CameraController).SetStartupCamera();
			}
			else
			{
				if (ServerPrefs.Instance.FastPlay)
				{
					((ChuCameraController)ChuSceneContext.CameraController).SetStartupCamera();
				}
				
				float voDelay = 0.5f;
				
				yield return new WaitForSeconds(voDelay);

				if (ServerPrefs.Instance.FastPlay)
				{
					// The clip runs as its own coroutine, so the fixed wait below is what gives it
					// time before the throw; FastPlay adds a random exclamation.
					StartCoroutine(m_FoxAtTop.PlayFoxClip("IntroRound" + (CurrentRound + 1),
						m_FoxAtTop.GetRandomExclamation()));	
				}
				else
				{
					StartCoroutine(m_FoxAtTop.PlayFoxClip("IntroRound" + (CurrentRound + 1),
						AudioList.Sounds.NONE));
				}
			
				yield return new WaitForSeconds(1.65f);
			}

			// OnEnterRound throws whichever object is chosen here, so this must run before the
			// state reaches ROUND.
			m_CurrentThrownThing = CurrentRound <= 0 ? m_ThrownCoin : m_ThrownDynamite;
			m_CurrentThrownThing.Show();

			((ChuCameraController)ChuSceneContext.CameraController).SetStartupCamera(1.0f);
			
			// no delay on these so thrown object can be seen
			yield return StartCoroutine(base.OnEnterIntroToRound(fromState));

			m_PlayerManager.UpdateAllClientStatesUI(UIClient.UIClientStates.INTRO);
			((ChuPlayerManager)m_PlayerManager).TriggerAllPlayersSeeCoin();
		}

		public override void OnRoundIntroFinished()
		{
			base.OnRoundIntroFinished();
			D.GameLog("OnRoundIntroFinished - GameMode: " + SceneContext.Config.Mode);
			// Entering ROUND starts OnEnterRound, which throws the object and starts the jump.
			ChangeState(GameStateBase.EGenericGameStates.ROUND);
		}

		protected override void OnRoundUpdate()
		{
			base.OnRoundUpdate();
			
			m_DistanceIndicator.SetIndicatorPosition(1f 
			                                  - ChuSceneContext.PlayerMovementFrame.NormalisedHeightFromGround);	
		}

		protected override IEnumerator OnEnterRound(FSMState fromState)
		{
			yield return base.OnEnterRound(fromState);
			// Sequence: throw animation, 0.55 s until the object is thrown, 0.5 s until the jumps
			// start, then 0.05 s until the round proper begins.
			m_FoxAnimator.SetTrigger("Throwing Coin");
			yield return new WaitForSeconds(0.55f);
			m_CurrentThrownThing.Throw();

			// Reference comparison against the coin field picks the matching throw sound.
			if(m_CurrentThrownThing == m_ThrownCoin)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.CHU_THROW_COIN);
			}
			else
			{
				AudioHelper.PlayAudio(AudioList.Sounds.CHU_THROW_DYNAMITE);
			}
			
			yield return new WaitForSeconds(0.5f);			
			((ChuPlayerManager)m_PlayerManager).StartJump();

			yield return new WaitForSeconds(0.05f);
			
			DelayedStartRound();
		}

		private void DelayedStartRound()
		{
			// Cleared at the start of every round.
			m_FoxPlayedReaction = false;
			
			((ChuPlayerManager)m_PlayerManager).StartRound();

			// Same player-count test that ChuLevelManager.InitialiseLevel uses to choose wide
			// layouts, so the camera matches the layout.
			if (m_PlayerManager.PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel)
			{
				((ChuCameraController)ChuSceneContext.CameraController).SetMainCameraWide();
			}
			else
			{
				((ChuCameraController)ChuSceneContext.CameraController).SetMainCamera();
			}
			
			ChuSceneContext.PlayerMovementFrame.StartRound();

			AudioHelper.PlayAudio(AudioList.Sounds.CHU_START_ROUND);
			// Level items stay still from InitialiseLevel until this call enables their
			// TranslateOnAxis.
			ChuSceneContext.LevelManager.SetItemsMoving(true);
			
			// Shown only once the round runs; AllPlayersLanded, HideAllPlayers and OnRoundReset
			// hide it again.
			m_DistanceIndicator.gameObject.SetActive(true);
		}

		protected override IEnumerator OnEnterResultGame(FSMState fromState)
		{
			// Invoke looks up the method by name, so renaming HideAllPlayers needs this string
			// changed too; it fires 2.1 s in, while the base result coroutine runs.
			Invoke("HideAllPlayers", 2.1f);
			yield return StartCoroutine(base.OnEnterResultGame(fromState));
		}

		private void HideAllPlayers()
		{
			m_DistanceIndicator.gameObject.SetActive(false);
			((ChuPlayerManager)m_PlayerManager).HideAllPlayers();
		}

		protected override void OnRoundReset()
		{
			base.OnRoundReset();
			
			// Uses the same CurrentRound + 1 offset as a non-tutorial start, e.g. CurrentRound 0
			// builds level index 1.
			ChuSceneContext.LevelManager.InitialiseLevel(CurrentRound + 1);
			
			if (ServerPrefs.Instance.FastPlay)
			{
				((ChuCameraController)ChuSceneContext.CameraController).SetStartupCamera(1.0f);
			}
			else
			{
				((ChuCameraController)ChuSceneContext.CameraController).SetStartCamera();
			}
			
			m_DistanceIndicator.gameObject.SetActive(false);

			m_PlayerManager.ResetPlayers();
			m_PlayerManager.UpdateAllClientStatesUI(UIClient.UIClientStates.INTRO);
			// Returning to INTRO_TO_ROUND runs OnEnterIntroToRound again for the next throw.
			ChangeState(GameStateBase.EGenericGameStates.INTRO_TO_ROUND);
		}
		
		protected override void Update()
		{
			base.Update();
			
			// Ends the round through the same FinishCurrentRound as AllPlayersLanded, but without
			// its ROUND check or delay.
			if (Input.GetKeyDown(KeyCode.R))
			{
				FinishCurrentRound();
			}
		}
		
		public IEnumerator AllPlayersLanded()
		{
			// This is a coroutine; outside ROUND it exits at once and the round is left alone.
			if (CurrentState != GameStateBase.EGenericGameStates.ROUND)
			{
				yield break;
			}
			
			m_DistanceIndicator.gameObject.SetActive(false);
			yield return new WaitForSeconds(ChuRules.Instance.DelayAfterAllLanded);
			FinishCurrentRound();
		}

		public void PlayLandingReaction(string foxClipName)
		{
			m_FoxAtGround.PlayFoxDrama(foxClipName);
		}
	}
}
