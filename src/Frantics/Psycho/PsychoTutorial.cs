/*
 * Drives the Psycho tutorial on top of BaseTutorial. StartTutorial fixes the camera, takes the
 * lances away and starts a scripted sequence: a movement prompt, a pause, a swing prompt that
 * hands the lances back, a practice period, then donut cleanup and a PracticeRoundEndEvent.
 * Separately, PlayExplosiveAnimation and PlayValuableAnimation each show a one-time prompt during
 * the round, with lances disabled while it plays.
 */
namespace Frantics.Psycho
{
	using System.Collections;
	using System.Collections.Generic;
	using Core;
	using static D;
	using UIClient;
	using GalvoNor;
	using UnityEngine;

	public class PsychoTutorial : BaseTutorial, IPsychoSceneContextInjector
	{
		private bool m_PlayedButtonTutorial = false;

		[SerializeField] private PsychoDonutSpawner m_TutorialDonutSpawner;

		public PsychoSceneContext PsychoSceneContext { get; set; }

		public bool PlayedButtonTutorial
		{
			get
			{
				return m_PlayedButtonTutorial;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Dependency Injection
			this.Inject(gameObject);

			// Outside a tutorial configuration, the component switches itself off right after the
			// context is injected.
			if (!SceneContext.Config.IsTutorial)
			{
				enabled = false;
				return;
			}
		}
		public override void StartTutorial()
		{
			PsychoSceneContext.SpecificGameState.SetRoundCamera();
			PsychoSceneContext.PlayerManager.ForEach((PsychoPlayer p) => p.EnableLance(false));
			StartCoroutine(InitialTutorialCoroutine());
			SetActionButtonEnable(false);
		}
		protected override void SpecificActionAfterCalibration()
		{
			SetPlayersState(PsychoPlayer.EPlayerState.FREE_MOVING);
			SetClientUIStates(UIClientStates.ACTION_BUTTON);
		}
		private IEnumerator InitialTutorialCoroutine()
		{
			// Movement
			yield return PlayControlAnimation("Movement", -1f);

			// With the default DelayBeforeSwingTutorial of 6, the swing prompt comes six seconds
			// after the yield on the movement animation completes.
			yield return new WaitForSeconds(PsychoRules.Instance.DelayBeforeSwingTutorial);

			// Swing
			for (int i = 0; i < PsychoSceneContext.PlayerManager.PlayerCount; i++)
			{
				PsychoSceneContext.PlayerManager.Players[i].BaseClientState.UIState = UIClientStates.ACTION_BUTTON;
			}
			// The lambda passed here turns every player's lance back on, undoing the
			// EnableLance(false) from StartTutorial.
			yield return PlaySecundaryControlAnimation("SwingButton", PsychoRules.Instance.SecundaryControlHoldTime, () =>
			{
				PsychoSceneContext.PlayerManager.ForEach((PsychoPlayer p) => p.EnableLance(true));
			}, true, true);

			yield return new WaitForSeconds(PsychoRules.Instance.SwingPracticeTime);

			m_TutorialDonutSpawner.RemoveDonuts();
			KNEvents.Instance.Raise(new PracticeRoundEndEvent());
		}
		private bool m_PlayedExplosiveAnimation;
		private bool m_PlayedValuableAnimation;
		private Coroutine m_ExplosiveDonutCoroutine;
		private Coroutine m_GreenDonutCoroutine;
		public void PlayExplosiveAnimation()
		{
			// The played flag limits the prompt to a single showing, and the stored coroutine
			// handle stops a second call from starting a parallel run while one is still waiting.
			if (!m_PlayedExplosiveAnimation && m_ExplosiveDonutCoroutine == null)
			{
				m_ExplosiveDonutCoroutine = StartCoroutine(ExplosiveTutorialCoroutine());
			}
		}
		private IEnumerator ExplosiveTutorialCoroutine()
		{
			// If called during the intro, the coroutine waits for the round to begin. In any state
			// other than ROUND, it ends without setting the played flag and clears its handle, so
			// a later call can try again.
			if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.INTRO_TO_ROUND)
			{
				yield return new WaitUntil(() => SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND);
			}

			if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
			{
				yield return new WaitForSeconds(.5f);
				PsychoSceneContext.PlayerManager.ForEach((PsychoPlayer p) => p.EnableLance(false));
				m_PlayedExplosiveAnimation = true;
				yield return PlaySpecificAnimation("ExplosiveDonutPickedUp", -1f);
				PsychoSceneContext.PlayerManager.ForEach((PsychoPlayer p) => p.EnableLance(true));
			}
			m_ExplosiveDonutCoroutine = null;
		}

		public void PlayValuableAnimation()
		{
			if (!m_PlayedValuableAnimation && m_GreenDonutCoroutine == null)
			{
				m_GreenDonutCoroutine = StartCoroutine(ValuableTutorialCoroutine());
			}
		}
		private IEnumerator ValuableTutorialCoroutine()
		{
			// Same flow as the explosive prompt: it waits out the intro, plays only in ROUND, and
			// marks itself played only after that check passes.
			if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.INTRO_TO_ROUND)
			{
				yield return new WaitUntil(() => SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND);
			}
			if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND)
			{
				yield return new WaitForSeconds(.5f);
				PsychoSceneContext.PlayerManager.ForEach((PsychoPlayer p) => p.EnableLance(false));
				m_PlayedValuableAnimation = true;
				yield return PlaySpecificAnimation("ValuableDonutPickedUp", -1f);
				PsychoSceneContext.PlayerManager.ForEach((PsychoPlayer p) => p.EnableLance(true));
			}
			m_GreenDonutCoroutine = null;
		}
	}
}
