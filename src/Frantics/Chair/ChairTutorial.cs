/*
 * Runs the Chair tutorial as coroutine sequences built on the base tutorial's animation helpers.
 * Awake injects the scene context and disables the component when the scene config is not a
 * tutorial. StartTutorial runs the aim step, which starts practice once its animation finishes. A
 * separate call to StartJumpTutorial then moves to the tutorial camera and shows the jump prompt.
 * It then waits through practice and the end camera, and raises PracticeRoundEndEvent. The public
 * flags let other code see how far the jump step has gone.
 */
using System.Collections;
using UnityEngine;

namespace Frantics.Chair
{
	public class ChairTutorial : Core.BaseTutorial, IChairSceneContextInjector
	{
		[SerializeField]
		private LansaRex.CameraSystem.BaseCameraModule m_TutorialCam;

		[SerializeField]
		private float m_AimTutorialDuration = 5f;

		[SerializeField]
		private float m_JumpTutorialDuration = 5f;

		/// <summary>
		/// Set true when JumpTutorial begins; StartTutorial does not touch it.
		/// </summary>
		private bool m_HasStartedJumpTutorial = true;

		/// <summary>
		/// True by default. StartTutorial clears it and JumpTutorial sets it again after the jump
		/// prompt animation, so it is false only between those two points.
		/// </summary>
		private bool m_HasPlayedJumpTutorial = true;

		public ChairSceneContext ChairSceneContext { get; set; }

		public bool HasStartedJumpTutorial => m_HasStartedJumpTutorial;

		public bool HasPlayedJumpTutorial => m_HasPlayedJumpTutorial;

		protected override void Awake()
		{
			base.Awake();
			// Injection comes before the config check because the check reads SceneContext.
			IChairSceneContextInjectorExtensions.Inject(this, base.gameObject);

			if (SceneContext.Config.IsTutorial == false)
			{
				this.enabled = false;
				return;
			}
		}

		public override void StartTutorial()
		{
			StartCoroutine(AimSequence());

			// The action button stays disabled until the jump prompt's completion callback turns
			// it back on.
			SetActionButtonEnable(false);
			m_HasPlayedJumpTutorial = false;
		}

		private IEnumerator AimSequence()
		{
			yield return PlaySecundaryControlAnimation("AimTutorial", ChairRules.Instance.SecundaryControlHoldTime, () =>
			{
				ChairSceneContext.SpecificGameState.StartPractice();
			});
		}

		private IEnumerator JumpTutorial()
		{
			m_HasStartedJumpTutorial = true;

			((ChairCameraController)ChairSceneContext.CameraController).LoadModule(m_TutorialCam, ChairRules.Instance.AimCameraInterpolationTime, ChairRules.Instance.AimCameraInterpolationCurve);

			// The callback passed here re-enables the action button when the prompt finishes,
			// which is the only place the button is switched back on.
			yield return PlaySecundaryControlAnimation("JumpButtonTutorial", ChairRules.Instance.SecundaryControlHoldTime, () =>
			{
				SetActionButtonEnable(true);
			});

			m_HasPlayedJumpTutorial = true;

			// The waits run in a fixed order: practice time, then the end camera, then
			// EndCameraWaitTime before names are hidden and the round-end event is raised.
			yield return new WaitForSeconds(ChairRules.Instance.JumpPracticeTime);

			((ChairGameState)ChairSceneContext.GameState).CurrentLevel.ActivateEndCamera();

			yield return new WaitForSeconds(ChairRules.Instance.EndCameraWaitTime);

			for (int i = 0; i < ChairSceneContext.PlayerManager.PlayerCount; ++i)
			{
				ChairSceneContext.PlayerManager.Players[i].AvatarWidget.ShowName = false;
			}

			GalvoNor.KNEvents.Instance.Raise(new Core.PracticeRoundEndEvent());
		}

		public void StartJumpTutorial()
		{
			StartCoroutine(JumpTutorial());
		}

		public void StartMinePlacementTutorial()
		{
			DisplayTutorialAnimation("MinePlacementTutorial");
		}

		public void StopMinePlacementTutorial()
		{
			ForceHideTutorial(false);
		}
	}
}
