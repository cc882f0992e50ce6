using System.Collections;
using System.Collections.Generic;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Psycho
{
	/// <summary>
	/// Host-side flow of the unicycle lance game: the fox intro, a timed round of collecting and
	/// stealing donuts, then the explosion sequence (each explosive donut blows up in turn and
	/// takes its carrier with it), points for the donuts left on the lances, and the reset for the
	/// next round.
	/// </summary>
	public class PsychoGameState : GameStateBase, IPsychoSceneContextInjector
	{
		#region Variables

		[Header("Round")]
		[SerializeField]
		private BaseCameraModule m_RoundCameraModule;

		[SerializeField]
		private PsychoDonutSpawner m_DonutSpawner;

		private PsychoBoundsManager m_BoundsManager;

		private float m_RoundStartTime;
		private bool m_ExplosionSequenceRunning;

		#endregion // Variables

		#region Getters/Setters

		public PsychoSceneContext PsychoSceneContext { get; set; }

		private PsychoCameraController PsychoCameraController
		{
			get { return (PsychoCameraController)m_CameraController; }
		}

		private PsychoPlayerManager PsychoPlayerManager
		{
			get { return (PsychoPlayerManager)m_PlayerManager; }
		}

		private PsychoBoundsManager BoundsManager
		{
			get
			{
				if (m_BoundsManager == null)
				{
					m_BoundsManager = PsychoSceneContext.GetComponentInChildren<PsychoBoundsManager>();
				}

				return m_BoundsManager;
			}
		}

		#endregion // Getters/Setters

		#region Init

		protected override void Awake()
		{
			base.Awake();

			// Manually inject.
			this.Inject(gameObject);

			m_UsingNewPracticeFlow = true;
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();

			SceneContext.ServerUI.ScoreTableVisible = false;

			if (SceneContext.Config.IsTutorial || ServerPrefs.Instance.FastPlay)
			{
				SetRoundCamera();
			}

			ChangeState(EGenericGameStates.INTRO_TO_GAME);
		}

		/// <summary>
		/// Cuts to the arena camera of the round (the start module when none is set).
		/// </summary>
		public void SetRoundCamera()
		{
			PsychoCameraController.SetRoundCamera(m_RoundCameraModule);
		}

		public override IEnumerator FoxIntroGame()
		{
			if (ServerPrefs.Instance.FastPlay)
			{
				SetRoundCamera();
				yield break;
			}

			PsychoCameraController cameraController = PsychoCameraController;
			cameraController.SetFoxFocusTransform(SceneContext.Fox.cachedTransform);

			cameraController.LoadFoxFarCamera();
			yield return new WaitForSeconds(0.5f);

			cameraController.LoadFoxNearCamera();
			yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntroRound", AudioList.Sounds.PSYCHO_FOX_INTRO));

			SetRoundCamera();
		}

		#endregion // Init

		#region Bounds

		protected override void Update()
		{
			base.Update();

			// Players and loose donuts leaving one side of the arena come back on the other.
			if (BoundsManager != null)
			{
				BoundsManager.CheckObjectBounds();
			}
		}

		#endregion // Bounds

		#region Practice

		protected override void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
		{
			PsychoPlayerManager.ResetPlayers();
			PsychoPlayerManager.MovePlayersToStartPosition();
			base.OnPracticeRoundFinishedEvent(e);
		}

		#endregion // Practice

		#region Intro Round

		protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
		{
			m_ExplosionSequenceRunning = false;

			PsychoPlayerManager.MovePlayersToStartPosition();
			m_PlayerManager.ChangeAllPlayerState(PsychoPlayer.EPlayerState.IDLE);
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			m_DonutSpawner.SpawnDonuts();

			SetRoundCamera();

			// The how-to-win animation plays only before the first tutorial round.
			if (SceneContext.Config.IsTutorial && CurrentRound == 0)
			{
				yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation();
			}

			SceneContext.ServerUI.ScoreTableVisible = true;

			yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
		}

		public override void OnRoundIntroFinished()
		{
			base.OnRoundIntroFinished();
			ChangeState(EGenericGameStates.ROUND);
		}

		#endregion // Intro Round

		#region Round

		protected override IEnumerator OnEnterRound(FSMState fromState)
		{
			yield return base.OnEnterRound(fromState);

			m_RoundStartTime = Time.time;
			UpdateExplosiveDonutReveal();

			m_PlayerManager.ChangeAllPlayerState(PsychoPlayer.EPlayerState.FREE_MOVING);
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.ACTION_BUTTON);
		}

		protected override void OnRoundUpdate()
		{
			base.OnRoundUpdate();

			UpdateExplosiveDonutReveal();
		}

		/// <summary>
		/// The explosive donut shows what it is for the first seconds of the round and again in the
		/// last seconds; in between it looks like a regular donut, unless the rules always reveal
		/// it.
		/// </summary>
		private void UpdateExplosiveDonutReveal()
		{
			bool revealed = PsychoRules.Instance.AlwaysRevealExplosiveDonut
				|| Time.time - m_RoundStartTime < PsychoRules.Instance.ExplosiveDonutRevealTimeAtStart
				|| (UsingGameTime && GameTimeLeft <= PsychoRules.Instance.ExplosiveDonutRevealTimeAtEnd);

			m_DonutSpawner.SetExplosiveDonutsRevealed(revealed);
		}

		protected override void OnGameTimerFinished()
		{
			m_UIServer.GameTimer.ShowGameTimer(false);
			m_UIServer.ShowTimesUp();
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			// Nothing wraps around the arena while the donuts blow up and the losers fly off.
			KNEvents.Instance.Raise(new PsychoBoundsManager.ClearAllObjects());
			KNEvents.Instance.Raise(new Psycho_GameTimerFinished());

			if (!m_ExplosionSequenceRunning)
			{
				m_ExplosionSequenceRunning = true;
				StartCoroutine(ExplodeDonutsSequence());
			}
		}

		/// <summary>
		/// Each explosive donut in turn: optional zoom, a short wait, the explosion. Then every
		/// player scores the donuts on its lance and the round ends.
		/// </summary>
		private IEnumerator ExplodeDonutsSequence()
		{
			m_DonutSpawner.SetExplosiveDonutsRevealed(true);

			List<PsychoDonut> explosiveDonuts = m_DonutSpawner.SpawnedDonuts.FindAll(d => d.IsExplosive);

			for (int i = 0; i < explosiveDonuts.Count; i++)
			{
				PsychoDonut donut = explosiveDonuts[i];

				if (PsychoRules.Instance.ZoomOnExplodingDonut)
				{
					PsychoCameraController.FocusOnExplodingDonut(donut);
				}

				donut.Pulsate(1);

				yield return new WaitForSeconds(PsychoRules.Instance.DelayAfterZoomBeforeDonutExplode);

				donut.Explode();

				if (i < explosiveDonuts.Count - 1)
				{
					yield return new WaitForSeconds(PsychoRules.Instance.IntervalBetweenExplodingDonuts);
				}
			}

			if (PsychoRules.Instance.ZoomOnExplodingDonut)
			{
				SetRoundCamera();
			}

			PsychoPlayerManager.DonutsExploded();

			yield return new WaitForSeconds(PsychoRules.Instance.DelayAfterExplosionBeforeRoundEnds);

			m_ExplosionSequenceRunning = false;

			FinishCurrentRound();
		}

		#endregion // Round

		#region Result

		protected override IEnumerator OnEnterResultRound(FSMState fromState)
		{
			// The round's winners celebrate while the results show.
			List<int> winners = ScoringManager.Instance.GetRoundWinningPlayerIndexes(CurrentRound);
			for (int i = 0; i < winners.Count; i++)
			{
				PsychoPlayer player = m_PlayerManager.GetPlayerFromIndex(winners[i]) as PsychoPlayer;
				if (player != null && player.IsAlive)
				{
					player.WinnerPresentation();
				}
			}

			yield return StartCoroutine(base.OnEnterResultRound(fromState));
		}

		protected override void OnRoundReset()
		{
			base.OnRoundReset();

			// Players drop their donuts first, then the donuts go back to the pool.
			KNEvents.Instance.Raise(new Psycho_RoundReset());
			m_DonutSpawner.RemoveDonuts();

			if (!IsLastRound)
			{
				ChangeState(EGenericGameStates.INTRO_TO_ROUND);
			}
		}

		#endregion // Result
	}
}
