/*
 * Scripts the Kings tutorial. Awake disables the component outside tutorial runs. StartGame hides
 * the clubs, cannons and win-meter updates, and StartTutorial moves the platform and runs
 * InitialTutorialCoroutine. That coroutine teaches movement, then the bat, then the cannon,
 * enabling each control only from its animation callback. It then uncovers the win meter, resets
 * and remounts players, plays the how-to-win animation and raises PracticeRoundEndEvent.
 * OnEnterWellDoneTutorial shows a slow-motion hint with win and gameplay camera moves.
 */
using UnityEngine;
using Frantics.Core;
using GalvoNor;
using System.Collections;
using DG.Tweening;
using Frantics.UI;

namespace Frantics.Kings {
	/// <summary>
	/// Handles the tutorial
	/// </summary>
	public class KingsTutorial : BaseTutorial, IKingsSceneContextInjector {

		private KingsPlayerManager m_KingsPlayerManager;
		private KingsCameraController m_KingsCameraController;

		#region Context

		public KingsSceneContext KingsSceneContext { get; set; }

		#endregion Context

		#region Monobehaviour

		protected override void Awake() {
			base.Awake();
			this.Inject(gameObject);

			// It returns before the camera controller and player manager are cached, so those
			// fields stay null outside tutorials.
			if (!SceneContext.Config.IsTutorial) {
				enabled = false;
				return;
			}

			// Both casts throw if the context holds non-Kings controller or manager types.
			m_KingsCameraController = (KingsCameraController)KingsSceneContext.CameraController;
			m_KingsPlayerManager = (KingsPlayerManager)KingsSceneContext.PlayerManager;
		}

		#endregion Monobehaviour

		#region Context

		public override void StartGame() {
			m_KingsPlayerManager.ShowJugglingClub(false);
			m_KingsPlayerManager.EnableCanons(false);
			KingsSceneContext.KingsHillTrigger.EnableUpdateWinMeter(false);
			m_KingsCameraController.SetGamePlayCamera(0.0f);
		}

		public override void StartTutorial() {
			KingsSceneContext.KingsPlatform.MoveToStage();
			StartCoroutine(InitialTutorialCoroutine());
		}

		/// <summary>
		/// This method is called after the calibration.
		/// </summary>
		protected override void SpecificActionAfterCalibration() {
			// After calibration every player moves freely with the action-button UI, but the
			// button stays disabled until the hit tutorial's callback enables it.
			KingsSceneContext.PlayerManager.ChangeAllPlayerState(KingsPlayer.EPlayerState.FREE_MOVING);
			KingsSceneContext.PlayerManager.UpdateAllClientStatesUI(UIClient.UIClientStates.ACTION_BUTTON);

			SetActionButtonEnable(false);
		}

		#endregion

		#region Logic

		IEnumerator InitialTutorialCoroutine() {
			yield return PlayControlAnimation("Movement", -1f);
			
			yield return new WaitForPlatypusRealtime(KingsRules.Instance.MovemenPracticeTime);

			// The callback is what turns the action button on, so the bat cannot be used before
			// this animation reaches it.
			yield return PlaySecundaryControlAnimation("HitTutorial", KingsRules.Instance.SecundaryControlHoldTime, () => {
				SetActionButtonEnable(true);
			}, true, true);

			yield return new WaitForPlatypusRealtime(KingsRules.Instance.BatPracticeTime);

			m_KingsPlayerManager.EnableCanons(true);
			m_KingsPlayerManager.MountPlayersToCannon();
			m_KingsPlayerManager.UpdateAllClientStatesUI(UIClient.UIClientStates.ACTION_LAUNCHER);
			// Launchers stay disabled until the shoot animation's callback enables them.
			m_KingsPlayerManager.SetAllActionLaunchersEnabled(false);

			yield return PlaySecundaryControlAnimation("ShootTutorial", KingsRules.Instance.SecundaryControlHoldTime, () => {
				m_KingsPlayerManager.SetAllActionLaunchersEnabled(true);
			}, true, true);

			yield return new WaitForPlatypusRealtime(KingsRules.Instance.CanonPracticeTime);

			// Cannon shooting stays blocked while the win meter is uncovered and players are reset
			// and remounted, and is restored after the how-to-win animation.
			m_KingsPlayerManager.Players.ForEach(p => { (p as KingsPlayer).CanShootFromCannon = false; });

			KingsSceneContext.KingsPlatform.UncoverWinMeter();
			KingsSceneContext.KingsHillTrigger.EnableUpdateWinMeter(true);

			yield return new WaitForSeconds(.05f);
			m_KingsPlayerManager.ResetPlayers();
			m_KingsPlayerManager.MountPlayersToCannon();
			m_KingsPlayerManager.SetAllActionLaunchersEnabled(false);
			yield return new WaitForSeconds(.05f);

			yield return SceneContext.Tutorial.PlayHowToWinTutorialAnimation();
			m_KingsPlayerManager.Players.ForEach(p => { (p as KingsPlayer).CanShootFromCannon = true; });

			KNEvents.Instance.Raise(new Core.PracticeRoundEndEvent());
		}

		IEnumerator OnEnterWellDoneTutorial(FSMState fromState) {
			// Every wait and camera duration is multiplied by timeFactor: for example, the hint
			// hold becomes 7.5 × 0.005 = 0.0375 s and the camera blends take 0.0025 s.
			float timeFactor = 0.005f;
			TimeManager.Instance.StartSlowMo(timeFactor, -1f);

			KNEvents.Instance.Raise(new Frantics.UI.UIServerMessageWidget.ShowHintEvent() {
				m_setup = new HintSetup() {
					hintText = "KINGS_Tutorial_TwoOnPlatform",
					hintPosition = HintSetup.HintPosition.TOP_CENTER,
					animated = true,
					blurEnabled = false
				}
			});

			AudioHelper.PlayAudio(AudioList.Sounds.KINGS_INS_TWO_ON_PLATFORM);

			yield return new WaitForSeconds(0.4f * timeFactor);

			((KingsCameraController)KingsSceneContext.CameraController).SetWinCamera(0.5f * timeFactor);

			yield return new WaitForSeconds(7.5f * timeFactor);

			KNEvents.Instance.Raise(new Frantics.UI.UIServerMessageWidget.HideHintEvent());

			((KingsCameraController)KingsSceneContext.CameraController).SetGamePlayCamera(0.5f * timeFactor);

			// Slow motion is stopped only after the hint is hidden and the gameplay camera is
			// restored.
			TimeManager.Instance.StopSlowMo();
		}
		#endregion Logic
	}
}
