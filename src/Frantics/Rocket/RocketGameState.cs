using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Frantics.Core;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Rocket
{
	/// <summary>
	/// Host-side state machine for Rocket. Each round the players first take turns in the hangar,
	/// where the drone hands the active player a part to give to another player (the action
	/// timeout gives it to a random one); then the doors open and the rockets race up past the
	/// rising lava and the obstacles to the vacuum at the top. The order they reach its finish in
	/// gives their points; the round ends when all are through or a while after the first one.
	/// </summary>
	public class RocketGameState : GameStateBase, IRocketSceneContextInjector
	{
		[SerializeField]
		private RocketFinish m_Finish;

		[SerializeField]
		private float m_RaceCountdownDuration = 3f;

		private bool m_GiftHasBeenChosen;
		private bool m_IsRacing;
		private int m_FinishedCount;
		private List<int> m_RoundWinners = new List<int>();

		public RocketServerSceneContext Rocket { get; set; }

		private RocketPlayerManager PlayerManager { get { return Rocket.SpecificPlayerManager; } }

		private RocketCameraController CameraController { get { return (RocketCameraController)Rocket.CameraController; } }

		private IEnumerable<RocketPlayer> Players { get { return PlayerManager.Players.Cast<RocketPlayer>(); } }

		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);
			KNEvents.Instance.AddListener<RocketPartGiftEvent>(OnPartGift);

			// The practice round is the tutorial's flight to its trigger, ended by PracticeRoundEndEvent.
			m_UsingNewPracticeFlow = true;
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();

			ChangeState(EGenericGameStates.INTRO_TO_GAME);
		}

		/// <summary>
		/// The practice flight starts from the tutorial's spawn points below the hangar, with the
		/// vacuum waiting low for it; a race's vacuum waits at its start height.
		/// </summary>
		protected override IEnumerator LoadStartGameLevel()
		{
			RocketRules rules = RocketRules.Instance;
			bool tutorial = SceneContext.Config.IsTutorial;
			Rocket.VacuumSpawn.transform.position = new Vector3(0f, tutorial ? rules.VacuumTutorialStartHeight : rules.VacuumStartHeight, 0f);
			if (tutorial)
			{
				Rocket.SpecificTutorial.SpawnPlayers();
				CameraController.SwitchToTutorialModule();
			}

			yield return null;
		}

		#region Assembly

		/// <summary>
		/// Brings the rockets back into the hangar: the lava, the vacuum and the gravity back as
		/// before a race, each rocket on its spot with its parts (the default ones in the first
		/// round), hovering, and the camera on the platform.
		/// </summary>
		public IEnumerator MovePlayersToAssemblyPhase()
		{
			RocketRules rules = RocketRules.Instance;
			rules.ApplyCustomGravity(false);
			Rocket.LavaManager.Reset();
			Rocket.VacuumForce.ForceStop();
			Rocket.VacuumSpawn.transform.DOKill();
			Rocket.VacuumSpawn.transform.position = new Vector3(0f, rules.VacuumStartHeight, 0f);
			Rocket.DoorsAnimator.SetTrigger("Close");
			Rocket.DoorsLightbulbs.ShowFlashing(false);
			CameraController.UntrackAllObjects();

			PlayerManager.InitAssemble(CurrentRound == 0 && !SceneContext.Config.IsTutorial);
			PlayerManager.EnableAllPlayerWidgets(true);
			Rocket.AssembleManager.ToggleBathtubWithFox(true);
			CameraController.SwitchToAssembleModule(rules.AssembleTransitionDuration);
			PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			yield return new WaitForSeconds(rules.AssembleTransitionDuration);
		}

		protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
		{
			m_IsRacing = false;

			// After the practice flight the tutorial has already brought the rockets in.
			if (CurrentRound > 0 || !SceneContext.Config.IsTutorial)
			{
				yield return MovePlayersToAssemblyPhase();
			}

			if (SceneContext.Config.IsTutorial && !Rocket.SpecificTutorial.HasPlayedAssemblyTutorial)
			{
				yield return Rocket.SpecificTutorial.StartAssemblySequence();
			}

			yield return StartCoroutine(base.OnEnterIntroToRound(fromState));

			ChangeState(EGenericGameStates.ROUND);
		}

		/// <summary>
		/// The gifting turns start; from the second round on, the leader's turn hands out the
		/// pointy hat.
		/// </summary>
		protected override IEnumerator OnEnterRound(FSMState fromState)
		{
			yield return base.OnEnterRound(fromState);

			if (CurrentRound > 1)
			{
				PlayerManager.FindHighScoringPlayer();
			}
			m_GiftHasBeenChosen = false;
			PlayerManager.ActivateNextPlayerAssembleTurn(false);
		}

		/// <summary>
		/// The active player's choice from the phone: a target without acceptance only points the
		/// drone at that player; an accepted one hands the part over.
		/// </summary>
		private void OnPartGift(RocketPartGiftEvent e)
		{
			RocketPlayer fromPlayer = PlayerManager.GetPlayerFromGuid(e.PlayerGuid) as RocketPlayer;
			RocketPlayer toPlayer = PlayerManager.GetPlayerFromGuid(e.Message.TargetPlayerGuid) as RocketPlayer;
			if (m_GiftHasBeenChosen || fromPlayer == null || toPlayer == null || !fromPlayer.ClientState.IsPlayersTurn)
			{
				return;
			}

			ClearHighlights();
			if (e.Message.Accepted)
			{
				GiveGift(fromPlayer, toPlayer);
			}
			else
			{
				toPlayer.ShowHighlight(true);
				Rocket.AssembleManager.HoverGiftPartOverPlayer(toPlayer);
			}
		}

		/// <summary>
		/// The action timeout ran out before the player chose: the part goes to another player
		/// picked at random.
		/// </summary>
		public void SkipGifting(RocketPlayer fromPlayer)
		{
			if (m_GiftHasBeenChosen)
			{
				return;
			}

			ClearHighlights();
			RocketPlayer toPlayer = Players
				.Where(p => p != fromPlayer)
				.OrderBy(p => Random.Range(0f, float.MaxValue))
				.First();
			D.GameLog("Player " + fromPlayer.PlayerID + " did not choose in time: the part goes to player " + toPlayer.PlayerID);
			GiveGift(fromPlayer, toPlayer);
		}

		private void ClearHighlights()
		{
			foreach (RocketPlayer player in Players)
			{
				player.ShowHighlight(false);
			}
		}

		private void GiveGift(RocketPlayer fromPlayer, RocketPlayer toPlayer)
		{
			m_GiftHasBeenChosen = true;
			Rocket.ServerUI.CancelActionTimeout();
			PlayerManager.UpdateClientState(fromPlayer.Guid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);
			StartCoroutine(GivePart(fromPlayer, toPlayer));
		}

		/// <summary>
		/// The drone drops the part on the receiving rocket and the giver goes back to its seat;
		/// then the next turn starts, or the race once every turn is done.
		/// </summary>
		private IEnumerator GivePart(RocketPlayer fromPlayer, RocketPlayer toPlayer)
		{
			D.GameLog("Player " + fromPlayer.PlayerID + " gives " + fromPlayer.GiftPart + " (" + fromPlayer.GiftPartPosition + ") to player " + toPlayer.PlayerID);
			AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, fromPlayer.AvatarInfo.AvatarID, false);
			fromPlayer.AddGiftToPlayer(toPlayer);
			Rocket.SpecificServerUI.HidePartDescription();

			yield return StartCoroutine(Rocket.AssembleManager.MoveGiftPartToPlayer(toPlayer));
			PlayerManager.AddToStat(toPlayer.PlayerID, fromPlayer.Guid, 1);
			toPlayer.AddToEnemyStat(fromPlayer.Guid, 1);

			// The giver flies back to its own rocket once the drone is over the receiver.
			yield return new WaitUntil(() => fromPlayer.AvatarView.transform.parent == fromPlayer.Frame.PilotSeatPos);
			yield return new WaitForSeconds(RocketRules.Instance.DelayBetweenPartAppliedAndReturningAvatar);
			Rocket.SpecificServerUI.HidePlayerGifting();

			m_GiftHasBeenChosen = false;
			if (PlayerManager.ActivateNextPlayerAssembleTurn(true))
			{
				StartCoroutine(RaceIntro());
			}
		}

		#endregion

		#region Race

		/// <summary>
		/// The drone leaves, the rockets wait on the starting line while the camera shows the
		/// round's track, and a countdown starts the race.
		/// </summary>
		private IEnumerator RaceIntro()
		{
			PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
			Rocket.AssembleManager.PrepareDriveToRace(PlayerManager.Players);
			Rocket.RoundLayouts.GoToSpecificRound(CurrentRound - 1);
			m_Finish.Reset();

			foreach (RocketPlayer player in Players)
			{
				player.EndFrameIdleMovement();
			}
			PlayerManager.ChangeAllPlayerState(RocketPlayer.EPlayerState.STARTING_LINE);
			PlayerManager.EnableAllPlayerWidgets(true);

			CameraController.SwitchToStartLineModule(RocketRules.Instance.StartLineToRaceCamTransitionDuration);
			float shotDuration = CameraController.PlayStartLineCameraAnimation(CurrentRound - 1);
			yield return new WaitForSeconds(shotDuration + RocketRules.Instance.DelayBetweenShowingStartLineWidgetsAndRoundIntro);

			m_UIServer.GetCountdown().ShowCountdownWithSeconds(m_RaceCountdownDuration, CountdownUI.CountdownStyle.GO, string.Empty, true, OnRaceCountdownFinished);
		}

		/// <summary>
		/// GO: the doors open, the rockets fly under the rules' gravity, the lava starts rising
		/// and the vacuum pulls while it rises to its end height.
		/// </summary>
		private void OnRaceCountdownFinished()
		{
			RocketRules rules = RocketRules.Instance;
			rules.ApplyCustomGravity(true);
			Rocket.DoorsAnimator.SetTrigger("Open");
			Rocket.DoorsLightbulbs.ShowFlashing(true);

			m_FinishedCount = 0;
			m_RoundWinners.Clear();
			m_IsRacing = true;

			PlayerManager.ChangeAllPlayerState(RocketPlayer.EPlayerState.RACE);
			foreach (RocketPlayer player in Players)
			{
				CameraController.TrackObject(player.AvatarView.gameObject);
			}
			CameraController.SwitchToRaceModule();

			Rocket.LavaManager.StartLavaRise();
			Rocket.VacuumForce.StartFan();
			Rocket.VacuumSpawn.transform.DOMoveY(rules.VacuumEndHeight, rules.VacuumMoveDuration);
			KNEvents.Instance.Raise(new RocketRaceStarted());
			D.GameLog("Race " + CurrentRound + " started");
		}

		/// <summary>
		/// A rocket reached the finish: the place scores the number of players behind it (3, 2, 1
		/// and 0 among four), doubled under the pointy hat. The first one through wins the round
		/// and starts the countdown for the others.
		/// </summary>
		public void PlayerReachedFinish(RocketPlayer player, int placement)
		{
			if (!m_IsRacing)
			{
				return;
			}

			m_FinishedCount++;
			PlayerManager.SetPlacement(player.Guid, (byte)placement);
			int points = (PlayerManager.PlayerCount - placement) * player.ScoreMultiplier;
			D.GameLog("Player " + player.PlayerID + " reached the finish in place " + placement + ": " + points + " points");
			if (points > 0)
			{
				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent { PlayerIndex = player.PlayerID, Addition = points, RoundNumber = CurrentRound });
			}

			if (placement == 1)
			{
				m_RoundWinners.Add(player.PlayerID);
				m_UIServer.GetCountdown().ShowCountdownWithSeconds(RocketRules.Instance.FirstPlayerFinishedCountdownDuration, CountdownUI.CountdownStyle.CLOCK,
					"GEN_Timer_Hurry_Up".NapLocalized(), false, OnFinishCountdownEnded);
			}

			if (m_FinishedCount >= PlayerManager.PlayerCount)
			{
				m_UIServer.GetCountdown().StopCountdown();
				StartCoroutine(EndRace());
			}
		}

		private void OnFinishCountdownEnded()
		{
			if (m_IsRacing)
			{
				StartCoroutine(EndRace());
			}
		}

		/// <summary>
		/// Whoever is still flying did not finish and stops where it is; the lava, the vacuum and
		/// the gravity stop, and the round's result goes out.
		/// </summary>
		private IEnumerator EndRace()
		{
			m_IsRacing = false;
			foreach (RocketPlayer player in Players.Where(p => p.IsInState(RocketPlayer.EPlayerState.RACE)).ToList())
			{
				D.GameLog("Player " + player.PlayerID + " did not finish the race");
				PlayerManager.SetPlacement(player.Guid, byte.MaxValue);
				player.ChangeState(RocketPlayer.EPlayerState.IDLE);
				player.EnablePhysics(false);
			}

			RocketRules.Instance.ApplyCustomGravity(false);
			Rocket.LavaManager.Reset();
			Rocket.VacuumForce.StopFan();
			Rocket.VacuumSpawn.transform.DOKill();
			Rocket.DoorsLightbulbs.ShowFlashing(false);

			yield return new WaitForSeconds(RocketRules.Instance.RaceCameraDelayRemoveTracking);

			KNEvents.Instance.Raise(new GameplayRoundEndEvent
			{
				PlayerWinnersIndex = m_RoundWinners.ToArray(),
				RoundNumber = CurrentRound
			});
		}

		#endregion

		protected override void OnRoundReset()
		{
			base.OnRoundReset();

			if (!IsLastRound)
			{
				ChangeState(EGenericGameStates.INTRO_TO_ROUND);
			}
		}
	}
}
