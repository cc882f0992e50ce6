using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

using AuctionItemsRules = Frantics.Core.GameRules.AuctionItemsRules;

namespace Frantics.Final
{
	/// <summary>
	/// Host-side flow of the final: the introduction, the auction of the items on the stands, the
	/// tutorial, the fight on the arena until one player is left, the winner's celebration and the
	/// post credits. In the crown auction mode ("skip game") the stands hold crowns and the fight
	/// is skipped: the crowns won decide the winner.
	/// </summary>
	public class FinalGameState : GameStateBase, IFinalSceneContextInjector
	{
		#region Types

		public enum EFinalGameState
		{
			INTRODUCTION = 20,
			AUCTION,
			AUCTION_RESULT,
			TUTORIAL,
			MAIN_GAME,
			MAIN_GAME_ENDED,
			SKIP_GAME,
			CELEBRATE_WINNERS,
		}

		/// <summary>
		/// Raised when the fight (re)starts: players go back to their spawn points and the arena is
		/// put back together.
		/// </summary>
		public class ResetGameEvent : KNBaseEvent
		{
		}

		/// <summary>
		/// Raised once a winner is known; items in the arena stop working.
		/// </summary>
		public class GameEndedEvent : KNBaseEvent
		{
		}

		#endregion

		#region Fields

		public const int MAX_AMOUNT_VISIBLE_ITEMS = 4;

		[Header("Arena")]
		[SerializeField] private Collider m_NoAirbreakZone;
		[SerializeField] private FinalResettableBlocker[] m_ResettableBlockers = new FinalResettableBlocker[0];

		[Header("Introduction")]
		[SerializeField] private FinalThrownCoin[] m_ThrownCoins = new FinalThrownCoin[0];
		[SerializeField] private Transform m_FailSafeCoinSpawnPoint;
		[SerializeField] private float m_FailSafeCoinGroundLevelCheck = 0f;

		[Header("Auction")]
		[SerializeField] private Transform[] m_StandTargets = new Transform[0];
		[SerializeField] private List<BoostType> m_DefaultAuctionItems = new List<BoostType>();
		[SerializeField] private float m_CatapultDelayBetweenPlayers = 0.4f;
		[SerializeField] private float m_AuctionResultDuration = 3.0f;

		[Header("End")]
		[SerializeField] private Transform m_WinnerPlatform;
		[SerializeField] private FinalPostCreditsController m_PostCreditsController;

		private bool m_FinalModeAssigned;
		private GameSelection.FinalGameMode m_FinalMode;
		private AuctionItemsRules m_AuctionItemsRules;
		private List<BoostType> m_BoostsInAuction = new List<BoostType>();
		private Final_GameplayResultEvent m_AuctionResultEvent;

		private bool m_EliminationSequenceRunning;
		private string m_WinnerGuid;

		#endregion

		#region Properties

		public FinalSceneContext Final { get; set; }

		/// <summary>
		/// Read lazily: the tutorial and the players ask for it from their own Awake, which may run
		/// before this one.
		/// </summary>
		public GameSelection.FinalGameMode FinalMode
		{
			get
			{
				if (!m_FinalModeAssigned)
				{
					m_FinalModeAssigned = true;
					m_FinalMode = FinalRules.Instance.DBG_OverrideFinalMode
						? FinalRules.Instance.DBG_FinalGameMode
						: FlowManager.Instance.GameSelection.FinalMode;

					// The final level is only loaded for a final game; Off falls back to it.
					if (m_FinalMode == GameSelection.FinalGameMode.Off || m_FinalMode == GameSelection.FinalGameMode.Highest)
					{
						m_FinalMode = GameSelection.FinalGameMode.On;
					}
				}
				return m_FinalMode;
			}
		}

		public AuctionItemsRules CurrentAuctionRules
		{
			get { return m_AuctionItemsRules; }
		}

		public Collider NoAirbreakZone
		{
			get { return m_NoAirbreakZone; }
		}

		public Transform FailSafeCoinSpawnPoint
		{
			get { return m_FailSafeCoinSpawnPoint; }
		}

		public float FailSafeCoinGroundLevelCheck
		{
			get { return m_FailSafeCoinGroundLevelCheck; }
		}

		private FinalPlayerManager FinalPlayerManager
		{
			get { return Final.SpecificPlayerManager; }
		}

		private FinalCameraController FinalCamera
		{
			get { return Final.SpecificCameraController; }
		}

		private bool IsSkipGame
		{
			get { return FinalMode == GameSelection.FinalGameMode.CrownAuction; }
		}

		#endregion

		#region Lifecycle

		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);

			CreateCoroutineState(EFinalGameState.INTRODUCTION, null, OnIntroductionEnter, null);
			CreateCoroutineState(EFinalGameState.AUCTION, null, OnAuctionEnter, OnAuctionExit);
			CreateCoroutineState(EFinalGameState.AUCTION_RESULT, null, OnAuctionResultEnter, null);
			CreateCoroutineState(EFinalGameState.TUTORIAL, null, OnTutorialEnter, null);
			CreateCoroutineState(EFinalGameState.MAIN_GAME, null, OnMainGameEnter, OnMainGameExit);
			CreateCoroutineState(EFinalGameState.MAIN_GAME_ENDED, null, OnMainGameEndedEnter, null);
			CreateCoroutineState(EFinalGameState.SKIP_GAME, null, OnSkipGameEnter, null);
			CreateCoroutineState(EFinalGameState.CELEBRATE_WINNERS, null, OnCelebrateWinnersEnter, null);

			KNEvents.Instance.AddListener<Final_GameplayResultEvent>(OnAuctionResult);

			if (m_PostCreditsController != null)
			{
				m_PostCreditsController.gameObject.SetActive(false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			KNEvents.Instance.RemoveListener<Final_GameplayResultEvent>(OnAuctionResult);
		}

		protected override void OnStartLevel()
		{
			base.OnStartLevel();

			for (int i = 0; i < m_ResettableBlockers.Length; i++)
			{
				m_ResettableBlockers[i].SaveTransform();
			}

			ChangeState(EFinalGameState.INTRODUCTION);
		}

		#endregion

		#region Introduction

		private IEnumerator OnIntroductionEnter(FSMState fromState)
		{
			D.GameLog("OnIntroductionEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL") + ", mode: " + FinalMode);

			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);
			m_PlayerManager.ChangeAllPlayerState(FinalPlayer.EPlayerState.INTRODUCTION);
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			FinalCamera.SwitchToIntroCrownCamera();

			// The coins handed out before the auction fly in from above.
			for (int i = 0; i < m_ThrownCoins.Length; i++)
			{
				m_ThrownCoins[i].Show();
				m_ThrownCoins[i].Throw();
			}

			if (!ServerPrefs.Instance.FastPlay && SceneContext.Fox != null)
			{
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("Intro"));
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}

			ChangeState(EFinalGameState.AUCTION);
		}

		#endregion

		#region Auction

		private IEnumerator OnAuctionEnter(FSMState fromState)
		{
			D.GameLog("OnAuctionEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL"));

			AssignAuctionItemsRules();

			FinalCamera.SwitchToAuctionCamera();

			m_PlayerManager.ForEach<FinalPlayer>(p =>
			{
				p.ChangeState(FinalPlayer.EPlayerState.IDLE);
				p.AttachAuctionPaddles();
			});

			if (SceneContext.Config.IsTutorial && !FinalRules.Instance.DBG_SkipTutorialFlow)
			{
				yield return StartCoroutine(Final.SpecificTutorial.AuctionIntroTutorial());
				yield return StartCoroutine(Final.SpecificTutorial.AuctionWinTutorial());
			}

			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.FOLLOWING);

			FinalPlayerManager.BeginAuctions(m_BoostsInAuction);
			StartCoroutine(PlayItemsFoxVO());

			// Players who have not bid when the time runs out are left out of the auction.
			m_UIServer.StartActionTimeout(FinalPlayerManager.ForceEndAuction);
		}

		private void OnAuctionExit(FSMState toState)
		{
			m_UIServer.CancelActionTimeout();
			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);
		}

		/// <summary>
		/// The final game auctions the rules' items; the crown auction offers crowns, more of them
		/// when the crown gap between the first and the third player is large.
		/// </summary>
		private void AssignAuctionItemsRules()
		{
			if (IsSkipGame)
			{
				List<ServerPlayer> ordered = FinalPlayerManager.OrderedPlayers;
				int crownDiff = 0;
				if (ordered.Count > 0)
				{
					int lastIndex = Mathf.Min(2, ordered.Count - 1);
					crownDiff = ordered[0].PlayerData.CrownsCount - ordered[lastIndex].PlayerData.CrownsCount;
				}

				List<BoostType> items = crownDiff >= FinalRules.Instance.CrownDiffThreshold
					? FinalRules.Instance.SkipGameAuctionItemsHighDiff
					: FinalRules.Instance.SkipGameAuctionItemsLowDiff;

				m_AuctionItemsRules = new AuctionItemsRules()
				{
					GameMode = SceneContext.Config.Mode,
					Items = new List<BoostType>(items),
					ItemsCountInAuction = Mathf.Min(items.Count, MAX_AMOUNT_VISIBLE_ITEMS),
				};
			}
			else
			{
				m_AuctionItemsRules = Final.FinalRules.GetRulesForRoundAuction(SceneContext.Config.Mode, 1);

				if (m_AuctionItemsRules == null)
				{
					D.GameWarning("FinalGameState: no auction rules for round 1 in " + SceneContext.Config.Mode + ", using the scene's default items");
					m_AuctionItemsRules = new AuctionItemsRules()
					{
						GameMode = SceneContext.Config.Mode,
						Items = new List<BoostType>(m_DefaultAuctionItems),
						ItemsCountInAuction = Mathf.Min(m_DefaultAuctionItems.Count, Mathf.Max(m_PlayerManager.PlayerCount, 1)),
					};
				}

				if (FinalRules.Instance.DBG_IsTestingBoostItems && FinalRules.Instance.DBG_BoostItems != null && FinalRules.Instance.DBG_BoostItems.Count > 0)
				{
					m_AuctionItemsRules.Items = new List<BoostType>(FinalRules.Instance.DBG_BoostItems);
				}
			}

			// More items than stands: a random pick of the requested count.
			m_BoostsInAuction = new List<BoostType>(m_AuctionItemsRules.Items);
			if (!FinalRules.Instance.TEST_OverrideAuctionItemSelection && m_BoostsInAuction.Count > m_AuctionItemsRules.ItemsCountInAuction)
			{
				m_BoostsInAuction.Shuffle();
				m_BoostsInAuction = m_BoostsInAuction.Take(m_AuctionItemsRules.ItemsCountInAuction).ToList();
			}

			D.GameLog("FinalGameState: auction of " + string.Join(", ", m_BoostsInAuction.Select(b => b.ToString()).ToArray()));
		}

		/// <summary>
		/// While the players bid, the fox talks about the items once, after a random delay.
		/// </summary>
		private IEnumerator PlayItemsFoxVO()
		{
			yield return new WaitForSeconds(Random.Range(FinalRules.Instance.FoxVOAboutItemsDelay.x, FinalRules.Instance.FoxVOAboutItemsDelay.y));

			if (!IsInState(EFinalGameState.AUCTION) || SceneContext.Fox == null)
			{
				yield break;
			}

			if (m_AuctionItemsRules.ItemsFoxVO != AudioList.Sounds.NONE)
			{
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("ItemsIntro", m_AuctionItemsRules.ItemsFoxVO));
			}
		}

		private void OnAuctionResult(Final_GameplayResultEvent e)
		{
			m_AuctionResultEvent = e;
			ChangeState(EFinalGameState.AUCTION_RESULT);
		}

		private IEnumerator OnAuctionResultEnter(FSMState fromState)
		{
			D.GameLog("OnAuctionResultEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL"));

			yield return new WaitForSeconds(0.5f);

			Final_GameplayResultEvent result = m_AuctionResultEvent;
			int catapulted = 0;

			for (int i = 0; i < m_PlayerManager.PlayerCount; i++)
			{
				FinalPlayer player = (FinalPlayer)m_PlayerManager.GetPlayerFromIndex(i);
				PlayerData playerData = player.PlayerData;

				// The result arrays run in parallel: entry k is a player index, that player's bid,
				// stand, and whether the stand was won by bidding.
				int resultIndex = System.Array.IndexOf(result.PlayerWinnersIndex, player.PlayerID);
				if (resultIndex < 0)
				{
					player.ChangeState(FinalPlayer.EPlayerState.AUCTION_LOSE);
					player.HideAuctionPaddle();
					continue;
				}

				int stand = result.WinnersStand[resultIndex];
				BoostType item = m_BoostsInAuction[stand];

				// Only a won bid is paid; an item handed out as consolation is free.
				if (result.GotItemDueToWinningBid[resultIndex])
				{
					playerData.CoinsCount = Mathf.Max(0, playerData.CoinsCount - result.WinnersBid[resultIndex]);
				}

				if (item == BoostType.Crown_1_FinalGame || item == BoostType.Crown)
				{
					playerData.CrownsCount += 1;
				}
				else if (item == BoostType.Crown_2_FinalGame || item == BoostType.DoubleCrown)
				{
					playerData.CrownsCount += 2;
				}
				else if (item == BoostType.Crown_3_FinalGame)
				{
					playerData.CrownsCount += 3;
				}
				else
				{
					// The item won replaces any boost held; it picks the player's fighter.
					playerData.ClearBoosts();
					playerData.AddBoost(item);
				}

				player.ChangeState(result.GotItemDueToWinningBid[resultIndex] ? FinalPlayer.EPlayerState.AUCTION_WIN : FinalPlayer.EPlayerState.AUCTION_LOSE);

				if (stand < m_StandTargets.Length && m_StandTargets[stand] != null)
				{
					FinalPlayerManager.CatapultPlayer(player.PlayerID, m_StandTargets[stand], catapulted * m_CatapultDelayBetweenPlayers);
					catapulted++;
				}
				else
				{
					player.HideAuctionPaddle();
				}
			}

			yield return new WaitForSeconds(m_AuctionResultDuration);

			FinalCamera.SwitchToPillarCamera();
			yield return new WaitForSeconds(1.0f);

			m_PlayerManager.ForEach<FinalPlayer>(p => p.HideAuctionPaddle());

			if (IsSkipGame)
			{
				ChangeState(EFinalGameState.SKIP_GAME);
				yield break;
			}

			// The players are created again, now from the prefab of the item each one won.
			m_PlayerManager.ReInitializePlayers();
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			if (SceneContext.Config.IsTutorial && !FinalRules.Instance.DBG_SkipTutorialFlow)
			{
				ChangeState(EFinalGameState.TUTORIAL);
			}
			else
			{
				ChangeState(EFinalGameState.MAIN_GAME);
			}
		}

		#endregion

		#region Tutorial

		/// <summary>
		/// Practice on the arena: first moving only, then with the action button. Deaths cost no
		/// life here.
		/// </summary>
		private IEnumerator OnTutorialEnter(FSMState fromState)
		{
			m_CurrentRound = 1;

			StartFight();
			FinalCamera.SwitchToMainCamera();

			yield return StartCoroutine(Final.SpecificTutorial.MovementTutorial());
			yield return new WaitForSeconds(FinalRules.Instance.MovementPracticeTime);

			// From round two on, players entering free moving get their action button.
			m_CurrentRound = 2;
			m_PlayerManager.ForEach<FinalPlayer>(p =>
			{
				p.BaseClientState.ActionButtonInteractable = true;
			});

			yield return StartCoroutine(Final.SpecificTutorial.ActionButtonTutorial());
			yield return new WaitForSeconds(FinalRules.Instance.ButtonActionPracticeTime);

			ChangeState(EFinalGameState.MAIN_GAME);
		}

		#endregion

		#region Main Game

		private IEnumerator OnMainGameEnter(FSMState fromState)
		{
			D.GameLog("OnMainGameEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL"));

			m_CurrentRound++;
			m_EliminationSequenceRunning = false;

			// Each crown is a life in the fight.
			m_PlayerManager.ForEach<FinalPlayer>(p =>
			{
				p.HasWonGame = false;
				p.NumberOfLives = Mathf.Max(1, p.PlayerData.CrownsCount);
			});

			StartFight();

			FinalCamera.SwitchToMainCamera();
			yield return new WaitForSeconds(FinalCamera.MainCameraTransitionTime);

			yield return m_UIServer.EnterRound();

			if (UsingGameTime)
			{
				StartGameTimer();
			}

			KNEvents.Instance.Raise(new RoundStartEvent());
		}

		private void OnMainGameExit(FSMState toState)
		{
			KNEvents.Instance.Raise(new RoundEndEvent());
		}

		/// <summary>
		/// Puts arena and players back and lets everyone move.
		/// </summary>
		private void StartFight()
		{
			FinalPlayerManager.ClearEliminatedPlayers();

			for (int i = 0; i < m_ResettableBlockers.Length; i++)
			{
				m_ResettableBlockers[i].ResetGround();
			}
			if (Final.Floor != null)
			{
				Final.Floor.ResetFloor();
			}

			KNEvents.Instance.Raise(new ResetGameEvent());

			for (int i = 0; i < m_ResettableBlockers.Length; i++)
			{
				m_ResettableBlockers[i].Activate();
			}

			m_PlayerManager.ForEach<FinalPlayer>(p =>
			{
				p.BaseClientState.GyroInputEnabled = true;
			});
			m_PlayerManager.ChangeAllPlayerState(FinalPlayer.EPlayerState.FREE_MOVING);
		}

		/// <summary>
		/// Called by the player manager after each death. A player with lives left comes back in the
		/// middle; the others are out, and when at most one player is left the win countdown runs.
		/// </summary>
		public void CheckCanEndRound(FinalPlayer player)
		{
			if (IsInState(EFinalGameState.TUTORIAL))
			{
				// Practice: nobody runs out of lives.
				if (player.NumberOfLives <= 0)
				{
					player.NumberOfLives = 1;
				}
				if (!FinalPlayerManager.RemainingPlayers.Contains(player.Guid))
				{
					FinalPlayerManager.RemainingPlayers.Add(player.Guid);
				}
				StartCoroutine(RespawnPlayerCR(player));
				return;
			}

			if (!IsInState(EFinalGameState.MAIN_GAME))
			{
				return;
			}

			if (player.CanRespawn)
			{
				StartCoroutine(RespawnPlayerCR(player));
				return;
			}

			if (!m_EliminationSequenceRunning)
			{
				StartCoroutine(EliminationSequenceCR());
			}
		}

		/// <summary>
		/// Each death still pending adds DeadDelay, so players dying together come back one after
		/// the other.
		/// </summary>
		private IEnumerator RespawnPlayerCR(FinalPlayer player)
		{
			FinalPlayerManager.IncreaseDeadCounter();
			float delay = FinalPlayerManager.DeadDelay;

			yield return new WaitForSeconds(delay);

			FinalPlayerManager.DecreaseDeadCounter();

			if (player == null || FinalPlayerManager.GameFinished)
			{
				yield break;
			}

			if (!IsInState(EFinalGameState.MAIN_GAME) && !IsInState(EFinalGameState.TUTORIAL))
			{
				yield break;
			}

			FinalPlayerManager.RespawnPlayerInMiddle(player);
			player.ChangeState(FinalPlayer.EPlayerState.FREE_MOVING);
			FinalPlayerManager.UpdateAlivePlayers();
		}

		/// <summary>
		/// Players eliminated within EliminationDelay of each other count as eliminated together.
		/// If that leaves nobody, they all come back with one life; if it leaves one, the win
		/// countdown runs and that player wins unless they fall before it ends.
		/// </summary>
		private IEnumerator EliminationSequenceCR()
		{
			m_EliminationSequenceRunning = true;

			while (IsInState(EFinalGameState.MAIN_GAME))
			{
				yield return new WaitForSeconds(FinalRules.Instance.EliminationDelay);

				if (FinalPlayerManager.RemainingPlayersCount == 0)
				{
					RevivePlayersEliminatedTogether();
					break;
				}

				if (FinalPlayerManager.RemainingPlayersCount > 1)
				{
					break;
				}

				bool countdownFinished = false;
				Final.SpecificServerUI.StartWinCountdown(() => countdownFinished = true);
				yield return new WaitUntil(() => countdownFinished);

				if (FinalPlayerManager.RemainingPlayersCount == 1 && FinalPlayerManager.CheckForWinner())
				{
					ChangeState(EFinalGameState.MAIN_GAME_ENDED);
					break;
				}
			}

			FinalPlayerManager.ClearEliminatedPlayers();
			m_EliminationSequenceRunning = false;
		}

		private void RevivePlayersEliminatedTogether()
		{
			List<FinalPlayer> eliminated = FinalPlayerManager.GetPlayersToBeEliminated();
			D.GameLog("FinalGameState: " + eliminated.Count + " players fell together, they play on");

			for (int i = 0; i < eliminated.Count; i++)
			{
				eliminated[i].NumberOfLives = 1;
				if (!FinalPlayerManager.RemainingPlayers.Contains(eliminated[i].Guid))
				{
					FinalPlayerManager.RemainingPlayers.Add(eliminated[i].Guid);
				}
			}

			FinalPlayerManager.RestorePlayersAfterSequence();
			m_PlayerManager.ForEach<FinalPlayer>(p =>
			{
				if (p.NumberOfLives > 0)
				{
					p.ChangeState(FinalPlayer.EPlayerState.FREE_MOVING);
				}
			});
		}

		protected override void OnGameTimerFinished()
		{
			m_UIServer.GameTimer.ShowGameTimer(false);
			FinalPlayerManager.GameTimerFinished();

			if (IsInState(EFinalGameState.MAIN_GAME))
			{
				ChangeState(EFinalGameState.MAIN_GAME_ENDED);
			}
		}

		#endregion

		#region End

		/// <summary>
		/// The winner is the last player standing; when time ran out first, the player with most
		/// lives left.
		/// </summary>
		private FinalPlayer GetWinner()
		{
			FinalPlayer winner = m_PlayerManager.Players.Cast<FinalPlayer>().FirstOrDefault(p => p.HasWonGame);
			if (winner == null && m_PlayerManager.PlayerCount > 0)
			{
				winner = m_PlayerManager.Players.Cast<FinalPlayer>()
					.OrderByDescending(p => FinalPlayerManager.RemainingPlayers.Contains(p.Guid))
					.ThenByDescending(p => p.NumberOfLives)
					.First();
				winner.HasWonGame = true;
				KNEvents.Instance.Raise(new GameEndedEvent());
			}
			return winner;
		}

		private IEnumerator OnMainGameEndedEnter(FSMState fromState)
		{
			D.GameLog("OnMainGameEndedEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL"));

			FinalPlayer winner = GetWinner();
			m_WinnerGuid = winner != null ? winner.Guid : null;
			ScoringManager.Instance.FinalWinnerGuid = m_WinnerGuid;

			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			if (winner != null)
			{
				D.GameLog("FinalGameState: " + winner.PlayerData.PlayerName + " wins the final");

				if (m_WinnerPlatform != null)
				{
					winner.cachedTransform.position = m_WinnerPlatform.position;
					winner.cachedTransform.rotation = m_WinnerPlatform.rotation;
				}
				winner.ChangeState(FinalPlayer.EPlayerState.CELEBRATION);
				winner.CelebrateInfinitely();
				FinalCamera.SwitchToCelebratePlayerOnPlatormCameraInstantly();
			}

			yield return new WaitForSeconds(FinalRules.Instance.CelebrateWinnerOnPlatformDuration);

			ChangeState(EFinalGameState.CELEBRATE_WINNERS);
		}

		/// <summary>
		/// The crown auction ends the final: the crowns are counted player by player.
		/// </summary>
		private IEnumerator OnSkipGameEnter(FSMState fromState)
		{
			D.GameLog("OnSkipGameEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL"));

			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.FOLLOWING);

			List<ServerPlayer> ordered = FinalPlayerManager.OrderedPlayers;
			for (int i = ordered.Count - 1; i >= 0; i--)
			{
				D.GameLog("FinalGameState: " + ordered[i].PlayerData.PlayerName + " has " + ordered[i].PlayerData.CrownsCount + " crowns");
				yield return new WaitForSeconds(FinalRules.Instance.CrownDelayResultBetweenPlayers);
			}

			SceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

			if (ordered.Count > 0)
			{
				FinalPlayer winner = (FinalPlayer)ordered[0];
				winner.HasWonGame = true;
				m_WinnerGuid = winner.Guid;
				KNEvents.Instance.Raise(new GameEndedEvent());
			}

			ChangeState(EFinalGameState.CELEBRATE_WINNERS);
		}

		private IEnumerator OnCelebrateWinnersEnter(FSMState fromState)
		{
			D.GameLog("OnCelebrateWinnersEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL"));

			if (Final.PlaceableTracker != null)
			{
				Final.PlaceableTracker.DestroyAllPlacedItems();
			}

			if (IsSkipGame)
			{
				FinalPlayer winner = m_WinnerGuid != null ? m_PlayerManager.GetPlayerFromGuid<FinalPlayer>(m_WinnerGuid) : null;
				if (winner != null)
				{
					FinalCamera.SwitchToPostCrownAuctionFoxCamera(winner.cachedTransform);
				}
				if (!ServerPrefs.Instance.FastPlay && SceneContext.Fox != null)
				{
					yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("Outro"));
				}
				if (winner != null)
				{
					FinalCamera.SwitchToPostCrownAuctionFinalCamera(winner.cachedTransform);
					winner.ChangeState(FinalPlayer.EPlayerState.CELEBRATION);
					winner.CelebrateInfinitely();
				}

				yield return new WaitForSeconds(FinalRules.Instance.CelebrateWinnerOnPlatformDuration);

				Final.RestartGame();
				yield break;
			}

			// Everyone comes back in their own avatar for the end.
			m_PlayerManager.ReInitializePlayers();
			m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

			if (!ServerPrefs.Instance.FastPlay && SceneContext.Fox != null)
			{
				FinalCamera.SwitchToFoxOutroCamera();
				yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("Outro"));
			}

			ServerPlayer winningPlayer = m_WinnerGuid != null ? m_PlayerManager.GetPlayerFromGuid(m_WinnerGuid) : null;
			if (m_PostCreditsController != null && winningPlayer != null)
			{
				m_PostCreditsController.gameObject.SetActive(true);
				m_PostCreditsController.StartFlow(winningPlayer);
			}
			else
			{
				Final.RestartGame();
			}
		}

		#endregion
	}
}
