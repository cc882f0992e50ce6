/*
 * Runs the Trappy practice round. Outside tutorial mode the component disables itself; at game
 * start it hides the flag and the noodle soup. TutorialFlow shows the moving animation, lets
 * players move for PushingTutorialDelay plus MovingTutorialDuration seconds with a push hint in
 * between, then restores the soup, flag and coin spawners, resets the round and raises
 * PracticeRoundEndEvent. The Played flags start true, StartTutorial clears them, and
 * PlaceTrapsTutorial and FlagTutorial each set theirs again as soon as they start.
 */
using System.Collections;
using UnityEngine;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Trappy
{
	public class TrappyTutorial : Frantics.Core.BaseTutorial, ITrappySceneContextInjector
	{
		public TrappySceneContext Trappy { get; set; }

		private bool m_HittingEnabled = false;
		private bool m_PlayedFlagTutorial = true;
		private bool m_PlayedTrapTutorial = true;

		[Tooltip("How long should the sabotage tutorial show for")]
		[SerializeField] private float m_SabotageDuration = 6.0f;

		public bool PlayedFlagTutorial { get { return m_PlayedFlagTutorial; } }
		public bool PlayedTrapTutorial { get { return m_PlayedTrapTutorial; } }
		public bool HittingEnabled { get { return m_HittingEnabled; } }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			if(!SceneContext.Config.IsTutorial)
			{
				// Disabling stops Unity's Update calls for the component, but not direct method
				// calls or coroutines started on it.
				enabled = false;
				return;
			}
		}

		public override void StartGame()
		{
			base.StartGame();
			Trappy.FieldsManager.HideFlag();
			Trappy.FieldsManager.NoodleSoup.SetActive(false);
		}

		public override void StartTutorial()
		{
			// The coroutine runs up to its first wait right away; since that step is a wait, the
			// flags are already false before the flow does anything.
			StartCoroutine(TutorialFlow());
			m_PlayedFlagTutorial = false;
			m_PlayedTrapTutorial = false;
		}

		private IEnumerator TutorialFlow()
		{
			yield return new WaitForSeconds(0.5f);

			yield return PlayControlAnimation("MovingTutorial");

			Trappy.PlayerManager.Players.ForEach(p => StartCoroutine((p as TrappyPlayer).PlayReadyAnimationDelay()));
			// Players are switched to gameplay while their ready animations run, and are set back
			// to IDLE after both waits.
			Trappy.PlayerManager.ChangeAllPlayerState(TrappyPlayer.EPlayerState.GAMEPLAY);

			yield return new WaitForSeconds(TrappyRules.Instance.PushingTutorialDelay);
			AudioHelper.PlayAudio(AudioList.Sounds.TRAPPY_INS_PUSH);

			yield return new WaitForSeconds(TrappyRules.Instance.MovingTutorialDuration);

			Trappy.PlayerManager.ChangeAllPlayerState(TrappyPlayer.EPlayerState.IDLE);
			Trappy.GameState.ResumeCoinSpawners();
			Trappy.FieldsManager.NoodleSoup.SetActive(true);
			Trappy.FieldsManager.RevealFlag();
			Trappy.TrappyGameState.ResetRound(true);
			KNEvents.Instance.Raise(new PracticeRoundEndEvent());
		}

		public IEnumerator PlaceTrapsTutorial()
		{
			m_PlayedTrapTutorial = true;
			yield return PlayControlAnimation("PlaceTrapsTutorial");
			yield return new WaitForSeconds(1.5f);
		}

		public IEnumerator FlagTutorial()
		{
			SetSwipeEnable(false);
			m_PlayedFlagTutorial = true;
			yield return new WaitForSeconds(0.25f);
			yield return PlaySpecificAnimation("FlagTutorial", 5);
			SetSwipeEnable(true);
		}
	}
}
