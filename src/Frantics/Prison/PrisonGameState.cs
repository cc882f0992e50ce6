/*
 * Runs one round of the Prison minigame on the server as a state machine. After the intro scrolls
 * the scene and plays the fox intro, the two selected players are placed in the middle. Once both
 * hold their buttons long enough, a countdown starts, and during it the anvil lift and crown
 * badges follow whoever is holding. When the clock ends, input is disabled and, after a short
 * delay, the player manager records the current state as the result. The HoldResultEvent handler
 * then awards points, releases the anvil and raises TriggerCut, and the result and outro states
 * play fox lines before handing over to GAME_RESULT. m_Timer is shared by the PlayersInMiddle,
 * Countdown and CheckDelay states, and each resets it when it begins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using LansaRex.Trophies;
using UnityEngine;

namespace Frantics.Prison
{
	public class PrisonGameState : GameStateBase, IPrisonSceneContextInjector
	{
		/// <summary>
		/// Raised on entering the countdown; both this class and PrisonFox listen for it.
		/// </summary>
		public class TriggerAnticipation : KNBaseEvent { }
		/// <summary>
		/// Raised at the end of OnHoldResult. It starts the camera move, clip, sound and rope
		/// animation here, and the Cut animation in PrisonFox.
		/// </summary>
		public class TriggerCut : KNBaseEvent { }

		private FSMState m_CountdownState;
		private FSMState m_PlayersInMiddleState;
		private FSMState m_CheckDelayState;
		private FSMState m_HoldResultState;
		private FSMState m_ReturnToWrapperDelay;

		public PrisonSceneContext PrisonSceneContext
		{
			get; set;
		}

		/// <summary>
		/// Values run from 9: Countdown 9, PlayersInMiddle 10, CheckDelay 11, HoldResult 12,
		/// ReturnToWrapper 13.
		/// </summary>
		public enum EGameState : byte
		{
			Countdown = 9,
			PlayersInMiddle,
			CheckDelay,
			HoldResult,
			ReturnToWrapper,
		}

		#region Inspector Variables
		[SerializeField]
		Transform m_Visuals = null;

		[SerializeField]
		Transform m_VisualsTargetPoint = null;

		[SerializeField]
		Transform m_AnvilTargetPoint = null;

		[SerializeField]
		PrisonAnvil m_Anvil = null;

		[SerializeField]
		Transform m_FoxTargetPoint = null;
		#endregion

		TranslateOnAxis m_VisualsTranslateOnAxis;
		/// <summary>
		/// Seconds from entering the countdown until the clock appears: CountdownDelay, plus 5 in
		/// the tutorial. FoxHoldingDelayed waits the same time.
		/// </summary>
		float m_delayCountDown;

		/// <summary>
		/// Limits the mid-countdown camera turn to the fox to a single change per round.
		/// </summary>
		bool b_DidFocusOnFoxDuringCountdown;
		float m_Timer;
		/// <summary>
		/// Set once the result has been recorded, so OnUpdateCheckDelay does nothing afterwards.
		/// </summary>
		bool b_CheckedHoldingState;
		/// <summary>
		/// True only after a result in which neither player held. OnEnterHoldResult then skips
		/// hiding the anvil and uses the short fast-play pause.
		/// </summary>
		bool b_HidAnvil;
		/// <summary>
		/// Fox clip id chosen in OnHoldResult and played in OnEnterHoldResult.
		/// </summary>
		string m_ResultVOTrigger;

		[SerializeField]
		float m_TutorialLength = 10.2f;
		[SerializeField]
		Transform m_CameraFocusPoint = null;
		[SerializeField]
		float m_SlowMoFactor = 0.2f;

		/// <summary>
		/// False means the countdown clock has not been shown yet. Entering the countdown clears
		/// it, and OnUpdateCountdown sets it when the clock starts.
		/// </summary>
		bool b_CountdownTriggered = true;
		/// <summary>
		/// m_PlayThinkingSoundsLoop keeps the ThinkingSounds coroutine alive. m_PlayThinkingSounds
		/// only makes it skip its turns while nobody holds.
		/// </summary>
		bool m_PlayThinkingSoundsLoop = true;
		bool m_PlayThinkingSounds = true;

		// Rope animation
		[SerializeField]
		Animator m_RopeAnimator = null;
		/// <summary>
		/// Guards TimeRopeAnimation so the rope's Cut trigger fires once per instance.
		/// </summary>
		bool m_CutAnimationTriggered = false;


		protected override void Awake()
		{
			base.Awake();

			// PrisonSceneContext is first read at the end of Awake, so injection has to happen
			// before that.
			this.Inject(gameObject);

			m_VisualsTranslateOnAxis = m_Visuals.GetComponent<TranslateOnAxis>();
			// Kept off until LoadStartGameLevel scrolls the visuals toward their target point.
			m_VisualsTranslateOnAxis.enabled = false;

			m_CountdownState = CreateState(EGameState.Countdown, OnUpdateCountdown, OnEnterCountdown, null);
			m_PlayersInMiddleState = CreateState(EGameState.PlayersInMiddle, OnUpdatePlayersInMiddle, OnEnterPlayersInMiddle, null);
			m_CheckDelayState = CreateState(EGameState.CheckDelay, OnUpdateCheckDelay, OnEnterCheckDelay, null);
			// These two enter handlers are coroutines that run timed sequences and change state
			// themselves at the end.
			m_HoldResultState = CreateCoroutineState(EGameState.HoldResult, null, OnEnterHoldResult, null);
			m_ReturnToWrapperDelay = CreateCoroutineState(EGameState.ReturnToWrapper, null, OnEnterReturnToWrapperDelay, null);

			// This event is what moves CheckDelay on to HoldResult, because no update handler here
			// does it.
			KNEvents.Instance.AddListener<PrisonPlayerManager.HoldResultEvent>(OnHoldResult);
			KNEvents.Instance.AddListener<TriggerAnticipation>(OnTriggerAnticipation);
			KNEvents.Instance.AddListener<TriggerCut>(OnTriggerCut);

			this.PrisonSceneContext.CameraEffectsController.FocusOnTarget(m_CameraFocusPoint, -1f);
		}

		protected override void Start()
		{
			base.Start();

			this.PrisonSceneContext.PrisonServerUI.HideCrownBadges();

			// With a CountdownDelay of 3 in the tutorial, the clock appears 8 s after the
			// countdown state is entered.
			m_delayCountDown = PrisonRules.Instance.CountdownDelay;
			if (this.PrisonSceneContext.Config.IsTutorial)
			{
				m_delayCountDown += 5;
			}
		}

		void OnTriggerAnticipation(TriggerAnticipation e)
		{
			StartCoroutine(FoxHoldingDelayed());
		}

		IEnumerator FoxHoldingDelayed()
		{
			// Uses the same m_delayCountDown as OnUpdateCountdown, so the holding clip starts at
			// about the moment the countdown clock is shown.
			yield return new WaitForSeconds(m_delayCountDown);
			StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("PRISON_FOX_HOLDING", AudioList.Sounds.NONE));
		}

		void OnTriggerCut(TriggerCut e)
		{
			((PrisonCameraController)m_CameraController).SetFocusOnAnvil();
			StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("PRISON_FOX_CUT", AudioList.Sounds.NONE));
			AudioHelper.PlayAudio(AudioList.Sounds.PRISON_ROPECUT);
			// Invoke looks the method up by name, so renaming TimeRopeAnimation breaks this
			// without a compile error. The rope animation starts 0.45 s after the clip and sound.
			Invoke("TimeRopeAnimation", 0.45f);
		}

		private void TimeRopeAnimation()
		{
			if (m_CutAnimationTriggered)
				return;

			m_CutAnimationTriggered = true;
			m_RopeAnimator.SetTrigger("Cut");
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();
			ChangeState(EGenericGameStates.INTRO_TO_GAME);
		}

		protected override IEnumerator LoadStartGameLevel()
		{
			// Waits at least 0.33 s, then for at least one player, before the scene starts moving.
			yield return new WaitForSeconds(0.33f);

			while (m_PlayerManager.Players.Count < 1)
			{
				yield return null;
			}

			m_VisualsTranslateOnAxis.enabled = true;
			// The loop assumes the visuals move toward lower x. With a target x of 0 and an
			// advance of 4, the loop ends once the visuals' x is 4 or less, and translation stops
			// there.
			while (m_Visuals.transform.position.x - PrisonRules.Instance.FoxIntroVOMetersAdvance > m_VisualsTargetPoint.position.x)
			{
				yield return null;
			}
			m_VisualsTranslateOnAxis.enabled = false;

			FlowManager.Instance.SetWalkPaused(true);
			((PrisonCameraController)m_CameraController).SetFocusOnFoxStart();
			// Yielding on the clip coroutine holds the intro until the fox intro clip finishes.
			yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("PRISON_FOX_INTRO"));

			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);
		}

		protected override IEnumerator OnGameIntroFinished()
		{
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.INTRO);
			// Every player must be a PrisonPlayer, or this cast throws.
			PrisonPlayer[] players = SceneContext.PlayerManager.Players.Select(p => (PrisonPlayer)p).ToArray();
			foreach(var player in players)
			{
				player.ChangeState(PrisonPlayer.EPlayerState.IDLE);
			}
			PrisonPlayerManager playerManager = (PrisonPlayerManager)this.PrisonSceneContext.PlayerManager;
			playerManager.HidePlayersCrowns();
			playerManager.TeleportSelectedPlayersToPosition();
			m_UIServer.ChangeState((byte)PrisonServerUI.EServerUIState.ShowSelectedPlayers);
			((PrisonCameraController)m_CameraController).SetFocusOnAnvil();
			ChangeState(m_PlayersInMiddleState);
			yield return null;
		}

		void OnEnterPlayersInMiddle(FSMState from)
		{
			// In the tutorial, the dilemma starts only after ShowTutorial, which takes about
			// m_TutorialLength + 6 s (16.2 s with the default 10.2).
			if (this.PrisonSceneContext.Config.IsTutorial)
			{
				StartCoroutine(ShowTutorial());
			}
			else
			{
				StartPrisonDilema();
			}
		}

		IEnumerator ShowTutorial()
		{
			this.PrisonSceneContext.CameraEffectsController.BlurEnabled = true;
			this.PrisonSceneContext.ServerUI.DisplayTutorialAnimation("PrisonTutorial");

			yield return new WaitForPlatypusRealtime(m_TutorialLength);

			this.PrisonSceneContext.CameraEffectsController.BlurEnabled = false;

			yield return new WaitForPlatypusRealtime(2.5f);

			this.PrisonSceneContext.CameraEffectsController.BlurEnabled = true;
			this.PrisonSceneContext.ServerUI.DisplayTutorialAnimation("HoldTutorial");

			yield return new WaitForPlatypusRealtime(3.5f);

			this.PrisonSceneContext.CameraEffectsController.BlurEnabled = false;

			StartPrisonDilema();
		}

		void StartPrisonDilema()
		{
			((PrisonCameraController)m_CameraController).SetFocusOnAnvil();
			KNEvents.Instance.Raise(new PrisonSceneCrowns.ShowSceneCrowns());

			m_UIServer.ChangeState((byte)PrisonServerUI.EServerUIState.ShowHoldDown);
			PrisonPlayerManager playerManager = (PrisonPlayerManager)this.PrisonSceneContext.PlayerManager;
			// Only the left and right selected players get the action button; every other player
			// is told to look at the TV.
			for (int i = 0; i < m_PlayerManager.PlayerCount; ++i)
			{
				if (m_PlayerManager.Players[i].PlayerData.Guid == playerManager.LeftPlayerGUID)
				{
					m_PlayerManager.UpdateClientState(playerManager.LeftPlayerGUID, UIClientStates.ACTION_BUTTON);
				} else if (m_PlayerManager.Players[i].PlayerData.Guid == playerManager.RightPlayerGUID)
				{
					m_PlayerManager.UpdateClientState(playerManager.RightPlayerGUID, UIClientStates.ACTION_BUTTON);
				} else
				{
					m_PlayerManager.UpdateClientState(m_PlayerManager.Players[i].PlayerData.Guid, UIClientStates.LOOK_AT_TV);
				}
			}
			// Reset here so the both-hold timer starts from zero when the dilemma begins.
			m_Timer = 0.0f;

			playerManager.HideWaitingPlayers();
		}

		void OnUpdatePlayersInMiddle()
		{
			// Both players must hold without a break: any frame in which either lets go resets the
			// timer. With a BothHoldTime of 1 s, holding for 0.6 s, letting go and holding again
			// needs another full second.
			if (((PrisonPlayerManager)m_PlayerManager).BothPlayersButtonDown)
			{
				m_Timer += Time.deltaTime;
				if (m_Timer >= PrisonRules.Instance.BothHoldTime)
				{
					ChangeState(m_CountdownState);
				}
			}
			else
			{
				m_Timer = 0.0f;
			}
		}

		void OnEnterCountdown(FSMState from)
		{
			// m_PlayThinkingSounds is read only after the coroutine's first wait, so setting it on
			// the lines below still takes effect.
			StartCoroutine(ThinkingSounds());
			m_PlayThinkingSoundsLoop = true;
			m_PlayThinkingSounds = true;
			m_Timer = 0.0f;
			m_UIServer.ChangeState((byte)PrisonServerUI.EServerUIState.ShowPreCountdownText);
			if (this.PrisonSceneContext.Config.IsTutorial)
			{
				StartCoroutine(DecideTutorial());
			}
			// Clearing this makes OnUpdateCountdown wait m_delayCountDown before it shows the
			// countdown clock.
			b_CountdownTriggered = false;
			KNEvents.Instance.Raise(new TriggerAnticipation());
		}

		IEnumerator DecideTutorial()
		{
			AudioHelper.PlayAudio(AudioList.Sounds.PRISON_INS_DECIDE);
			this.PrisonSceneContext.ServerUI.HideAnyTutorialAnimation(false);
			yield return new WaitForSeconds(4f);
		}

		void OnUpdateCountdown()
		{
			m_Timer += Time.deltaTime;
			// Two phases share m_Timer. First it waits m_delayCountDown, then shows the clock and
			// resets the timer; once FocusOnFoxDuringCountdownDelay has passed after that, the
			// camera turns to the fox a single time.
			if (!b_CountdownTriggered)
			{
				if (m_Timer >= m_delayCountDown)
				{
					b_CountdownTriggered = true;
					m_UIServer.ChangeState((byte)PrisonServerUI.EServerUIState.ShowCountdownText);
					CountdownUI countdown = m_UIServer.GetCountdown();
					// OnCountdownFinished is passed to the countdown as its completion callback,
					// and it is what leaves this state.
					countdown.ShowCountdownWithSeconds(PrisonRules.Instance.CountdownDuration, CountdownUI.CountdownStyle.CLOCK, "", true, OnCountdownFinished);
					m_Timer = 0.0f;
				}
			} else if (!b_DidFocusOnFoxDuringCountdown)
			{
				if (m_Timer > PrisonRules.Instance.FocusOnFoxDuringCountdownDelay)
				{
					((PrisonCameraController)this.PrisonSceneContext.CameraController).SetFocusOnFoxStart();
					b_DidFocusOnFoxDuringCountdown = true;

				}
			}


			PrisonPlayerManager playerManager = (PrisonPlayerManager)m_PlayerManager;
			// This runs every frame in both phases, so the anvil lift and badges follow the
			// holders from the moment the countdown state is entered.
			if (playerManager.BothPlayersButtonDown)
			{
				m_Anvil.SetLiftStates(true, true);
				m_PlayThinkingSounds = true;
				// Badge values by case are 1 and 1 when both hold, 0 and 2 when only the left
				// player holds, 2 and 0 when only the right holds, and 0 and 0 when neither does.
				// A lone holder's side gets 0 and the other side 2, matching OnHoldResult, which
				// scores the player who dropped.
				this.PrisonSceneContext.PrisonServerUI.ShowCrownBadges(playerManager.GetLeftPlayer().cachedTransform, playerManager.GetRightPlayer().cachedTransform, 1, 1);
			}
			else if (playerManager.LeftPlayerButtonDown)
			{
				m_Anvil.SetLiftStates(true, false);
				m_PlayThinkingSounds = true;
				this.PrisonSceneContext.PrisonServerUI.ShowCrownBadges(playerManager.GetLeftPlayer().cachedTransform, playerManager.GetRightPlayer().cachedTransform, 0, 2);
			}
			else if (playerManager.RightPlayerButtonDown)
			{
				m_Anvil.SetLiftStates(false, true);
				m_PlayThinkingSounds = true;
				this.PrisonSceneContext.PrisonServerUI.ShowCrownBadges(playerManager.GetLeftPlayer().cachedTransform, playerManager.GetRightPlayer().cachedTransform, 2, 0);
			}
			else
			{
				m_Anvil.SetLiftStates(false, false);
				// With nobody holding, the ThinkingSounds loop keeps running but skips its turns.
				m_PlayThinkingSounds = false;
				this.PrisonSceneContext.PrisonServerUI.ShowCrownBadges(playerManager.GetLeftPlayer().cachedTransform, playerManager.GetRightPlayer().cachedTransform, 0, 0);
			}
		}

		IEnumerator ThinkingSounds()
		{
			while (m_PlayThinkingSoundsLoop)
			{
				yield return new WaitForPlatypusRealtime(UnityEngine.Random.Range(1.01f, 3.03f));
				// Checked only after each outer wait, so once a pass starts it plays every player
				// even if the flags are cleared meanwhile.
				if (m_PlayThinkingSounds)
				{
					List<ServerPlayer> players = m_PlayerManager.Players;

					for (int i = 0; i < players.Count; i++)
					{
						// Both bounds are divided by the player count. With 4 players each wait is
						// 1.01 to 2.27 s, so one pass over all players takes 4.04 to 9.09 s
						// whatever the count.
						yield return new WaitForPlatypusRealtime(UnityEngine.Random.Range(4.04f / (float)players.Count, 9.09f / (float)players.Count));
						AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_THINKING, players[i].AvatarInfo.AvatarID);
					}
				}
			}
			yield return null;
		}

		private void OnCountdownFinished()
		{
			// Clearing both flags ends ThinkingSounds once its current wait or pass is over.
			m_PlayThinkingSoundsLoop = false;
			m_PlayThinkingSounds = false;
			((PrisonPlayerManager)m_PlayerManager).DisablePlayerInput();
			ChangeState(m_CheckDelayState);
		}

		void OnEnterCheckDelay(FSMState from)
		{
			m_Timer = 0.0f;
			m_UIServer.MessageWidget.HideHint();
		}

		void OnUpdateCheckDelay()
		{
			if(b_CheckedHoldingState)
			{
				return;
			}

			m_Timer += Time.deltaTime;
			if (m_Timer >= PrisonRules.Instance.CheckDelayAfterCountdown)
			{
				((PrisonPlayerManager)m_PlayerManager).SetCurrentStateAsResult();
				b_CheckedHoldingState = true;
				this.PrisonSceneContext.PrisonServerUI.HideCrownBadges();
			}
		}

		void OnHoldResult(PrisonPlayerManager.HoldResultEvent e)
		{
			// No points are given in this branch. b_HidAnvil makes the result sequence skip the
			// anvil hiding and use the short pause.
			if (e.result == PrisonPlayerManager.HoldResult.NEITHER_HOLD)
			{
				b_HidAnvil = true;
				m_ResultVOTrigger = "PRISON_FOX_OUTRONOWINNERS";
				KNEvents.Instance.Raise(new PrisonSceneCrowns.HideSceneCrowns());
			}
			else if (e.result == PrisonPlayerManager.HoldResult.SINGLE_PLAYER_HOLD)
			{
				m_ResultVOTrigger = "PRISON_FOX_OUTRO1WINNER";
				// The single point goes to the player who dropped, not to the one still holding.
				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
				{
					Addition = 1,
					PlayerIndex = this.PrisonSceneContext.PlayerManager.GetPlayerIndex(e.playersThatDropped[0]),
					RoundNumber = CurrentRound
				});
				ScoringManager.Instance.ComputeResults(2);
				KNEvents.Instance.Raise(new PrisonSceneCrowns.HideSceneCrowns());
			}
			else
			{
				ServerPlayer playerA = PrisonSceneContext.PlayerManager.GetPlayerFromGuid(e.playersThatHeld[0]);
				ServerPlayer playerB = PrisonSceneContext.PlayerManager.GetPlayerFromGuid(e.playersThatHeld[1]);

				// The trophy needs both holders to be controlled by people rather than AI.
				if (!playerA.PlayerData.IsControlledByAI && !playerB.PlayerData.IsControlledByAI)
				{
					LansaRex.Trophies.TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.prison_holders);
				}

				m_ResultVOTrigger = "PRISON_FOX_OUTRO2WINNERS";
				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
				{
					Addition = 1,
					PlayerIndex = this.PrisonSceneContext.PlayerManager.GetPlayerIndex(e.playersThatHeld[0]),
					RoundNumber = CurrentRound
				});
				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
				{
					Addition = 1,
					PlayerIndex = this.PrisonSceneContext.PlayerManager.GetPlayerIndex(e.playersThatHeld[1]),
					RoundNumber = CurrentRound
				});
				ScoringManager.Instance.ComputeResults(1);
			}
			// ReleaseAnvil gets true only when both players held; the cut event follows in every
			// branch.
			m_Anvil.ReleaseAnvil(e.result == PrisonPlayerManager.HoldResult.BOTH_PLAYERS_HOLD);
			KNEvents.Instance.Raise(new TriggerCut());
			ChangeState(m_HoldResultState);
		}

		IEnumerator OnEnterHoldResult(FSMState from)
		{
			yield return new WaitForSeconds(1.66f); // Wait for fox animation
			m_UIServer.ChangeState((byte)PrisonServerUI.EServerUIState.ResultState);

			Coroutine foxVO;
			// Fast play passes GEN_SILENCE instead of NONE as the clip's second argument; the rest
			// of the sequence is the same.
			if (ServerPrefs.Instance.FastPlay)
			{
				foxVO = StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip(m_ResultVOTrigger, AudioList.Sounds.GEN_SILENCE));
			}
			else
			{
				foxVO = StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip(m_ResultVOTrigger, AudioList.Sounds.NONE));
			}
			float fastPause = 0.1f;
			// Unless the anvil was already marked hidden, this waits AnvilHideDelay while the clip
			// runs, then hides the anvil and starts the result animation. In that case the later
			// fast-play pause grows to 4 s.
			if (!b_HidAnvil)
			{
				fastPause = 4.0f;
				yield return new WaitForSeconds(PrisonRules.Instance.AnvilHideDelay);
				m_Anvil.HideAnvil();
				KNEvents.Instance.Raise(new PrisonPlayerManager.TriggerResultAnimation());
				KNEvents.Instance.Raise(new PrisonSceneCrowns.HideSceneCrowns());
			}

			yield return foxVO;

			// Trailing pause: 0.7 s in normal play. In fast play it is 0.1 s after a result with
			// no holders and 4.0 s otherwise.
			if (ServerPrefs.Instance.FastPlay)
			{
				yield return new WaitForSeconds(fastPause);
			}
			else
			{
				yield return new WaitForSeconds(0.7f);
			}

			ChangeState(m_ReturnToWrapperDelay);
		}

		IEnumerator OnEnterReturnToWrapperDelay(FSMState from)
		{
			((PrisonCameraController)m_CameraController).SetFocusOnFoxFinal();
			m_UIServer.MessageWidget.HideHint();

			// Fast play skips the next-game line, which leaves only the 0.25 s wait before
			// GAME_RESULT.
			if (!ServerPrefs.Instance.FastPlay)
			{
				yield return new WaitForSeconds(0.33f);
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayNextGameVO("PRISON_FOX_OUTRO"));
			}
			yield return new WaitForSeconds(0.25f);
			ChangeState(EGenericGameStates.GAME_RESULT);
		}
	}
}
