/*
 * Runs the players of the final scene on the server: it hands out crowns and coins, tracks which
 * player guids are still in the round, and runs the boost auction. Event-bus listeners are added
 * in Awake and removed in OnDestroy, except the bid listener, which Initialise adds. A death of a
 * player that cannot respawn moves its guid out of the remaining list and into the elimination
 * list. CheckForWinner ends the game when exactly one guid remains. In the auction path,
 * BeginAuctions fills the client states, each bid is stored in its player's slot, and once every
 * slot is filled (or ForceEndAuction skips empty ones) the stand winners are raised as a
 * Final_GameplayResultEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;

using Frantics.PlayerComponents;
using Frantics.Final;
using Frantics.Core;
using Frantics;
using GalvoNor;

namespace Frantics.Final
{ 
	public class FinalPlayerManager : ServerPlayerManager, IFinalSceneContextInjector
	{

		/// <summary>
		/// BeginAuctions makes this the active spawn manager, and GetPlayerSpawnPoint checks for it
		/// by reference.
		/// </summary>
		[SerializeField] private SpawnManager m_PlayerSpawnManagerGame;
		public SpawnManager PlayerSpawnManagerGame { get { return m_PlayerSpawnManagerGame; } }
		[SerializeField] private SpawnManager m_PlayerSpawnManagerCenter;
		public SpawnManager PlayerSpawnManagerCenter { get { return m_PlayerSpawnManagerCenter; } }
		[SerializeField] private Transform m_CenterSpawnPoint;
		/// <summary>
		/// CreatePlayer uses the first entry whose Type matches a player's first owned boost.
		/// </summary>
		[SerializeField] private List<PlayerPrefabSetup> m_PlayerPrefabs;

		[System.Serializable]
		public class PlayerPrefabSetup
		{
			public BoostType Type;
			public GameObject Prefab;
		}

		/// <summary>
		/// Holds the guids of players still in the round. It is rebuilt from Players in
		/// OnPlayersCreated, ReviveAllPlayers and OnResetGame, and shrinks only in OnPlayerDied.
		/// </summary>
		private List<string> m_RemainingPlayers = new List<string>();
		/// <summary>
		/// Grows linearly with the dead counter: a counter of 2 and a rules delay of 1.5 give 3,
		/// and a counter of 0 gives 0.
		/// </summary>
		public float DeadDelay
		{
			get { return m_DeadCounter * this.Final.FinalRules.DeadDelay; }
		}
		[SerializeField] private Transform m_CenterPoint;
		private int m_DeadCounter = 0;
    private bool b_RoundEnded = false;
		public List<string> RemainingPlayers { get { return m_RemainingPlayers; } }
		public int RemainingPlayersCount { get { return m_RemainingPlayers.Count; } }

		private float m_LastPlayerEliminationTimeStamp = 0f;
		/// <summary>
		/// MarkPlayerForElimination keeps duplicates out, and only ClearEliminatedPlayers empties
		/// the list.
		/// </summary>
		private List<FinalPlayer> m_PlayersToBeEliminated = new List<FinalPlayer>();

		/// <summary>
		/// Has one slot per player, indexed by the bid's PlayerId; a null slot means that player
		/// has not bid yet.
		/// </summary>
		private Final_PlayerPlaceBidEvent[] playersBid;
		/// <summary>
		/// Once set, CheckWinCondition returns at once, so the result event is raised a single
		/// time.
		/// </summary>
		private bool m_AuctionFinished = false;
		private bool m_FinishedGame = false;
		public bool GameFinished { get { return m_FinishedGame; } }

		public FinalSceneContext Final { get; set; }

		public List<ServerPlayer> OrderedPlayers
		{
			get
			{
				// Sorts the player data as GetOrderedPlayerData does, then maps each guid back to
				// its ServerPlayer.
				return GetOrderedPlayerData(Players.Select(p => p.PlayerData).ToList()).Select(p => GetPlayerFromGuid(p.Guid)).ToList();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			KNEvents.Instance.AddListener<FinalGyroAxisMessageEvent>(OnGyroAxisMessage);
			KNEvents.Instance.AddListener<FinalPlayerDied>(OnPlayerDied);
			KNEvents.Instance.AddListener<FinalGameState.ResetGameEvent>(OnResetGame);
			KNEvents.Instance.AddListener<FinalButtonDownMessageEvent>(OnButtonDown);

			this.Inject(gameObject);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<FinalGyroAxisMessageEvent>(OnGyroAxisMessage);
			KNEvents.Instance.RemoveListener<FinalPlayerDied>(OnPlayerDied);
			KNEvents.Instance.RemoveListener<FinalGameState.ResetGameEvent>(OnResetGame);
			KNEvents.Instance.RemoveListener<FinalButtonDownMessageEvent>(OnButtonDown);
			KNEvents.Instance.RemoveListener<Final_PlayerPlaceBidEvent>(OnPlayerPutBid);
		}

		public override void Initialise()
		{
			base.Initialise();
			var ingamePlayers = MyNetworkManager.Instance.GetIngamePlayers();
      foreach (var player in ingamePlayers)
      {
        // Players with zero or negative crowns are first lifted to the minimum grant, then
        // everyone gets the flat bonus; with a minimum of 1 and a bonus of 2, a player at 0 ends
        // with 3. The coins to bid with in the auction are handed out here too, once.
        if (player.CrownsCount <= 0)
        {
          player.CrownsCount = FinalRules.Instance.CrownsGivenIfNoneHad;
        }
        player.CrownsCount += FinalRules.Instance.CrownsAddedToEachPlayer;
        player.CoinsCount += FranticsSettings.FlowConfig.CoinsGivenBeforeAuctions;
      }

			// Bids are only listened for after the coins they are paid with have been added.
			KNEvents.Instance.AddListener<Final_PlayerPlaceBidEvent>(OnPlayerPutBid);
		}

		private void OnGyroAxisMessage(FinalGyroAxisMessageEvent e)
		{
			// Tilt input is dropped until the game has started.
			if (!Final.GameState.IsGameStarted)
			{
				return;
			}

			UpdateMovementForID(e.PlayerGuid, e.Message);
		}

		private void OnButtonDown(FinalButtonDownMessageEvent e)
		{
			FinalPlayer player = (FinalPlayer)GetPlayerFromGuid(e.PlayerGuid);
			player.OnButtonDown();
		}

		protected override void OnPlayersInitialized()
		{
			base.OnPlayersInitialized();
		}

		protected override void OnPlayersCreated()
		{
			base.OnPlayersCreated();

			m_RemainingPlayers = Players.Select(p => p.Guid).ToList();

			// Sized from the player count now, so a bid from any player can be stored from this
			// point on.
			playersBid = new Final_PlayerPlaceBidEvent[PlayerCount];
		}

		protected override List<PlayerData> GetOrderedPlayerData(List<PlayerData> data)
		{
			// Most crowns come first, and ties fall back to the guid string in descending order,
			// so equal crowns still give a fixed order.
			return data.OrderByDescending(d => d.CrownsCount).ThenByDescending(d => d.Guid).ToList();
		}

		protected override ServerPlayer CreatePlayer(PlayerData p)
		{
			// Outside the winners' celebration, a player whose first boost has a matching prefab
			// setup gets that prefab, parented under this manager; all other cases use the base
			// prefab.
			if (!Final.GameState.IsInState(FinalGameState.EFinalGameState.CELEBRATE_WINNERS)
					&& p.OwnBoosts != null
					&& p.OwnBoosts.Count > 0
					&& m_PlayerPrefabs.Exists(s => s.Type == p.OwnBoosts[0]))
			{
				var player = Instantiate(m_PlayerPrefabs.Find(s => s.Type == p.OwnBoosts[0]).Prefab, transform).GetComponent<ServerPlayer>();
					return player;
			}

			return base.CreatePlayer(p);
		}

		public List<FinalPlayer> GetPlayersToBeEliminated()
		{
			return m_PlayersToBeEliminated;
		}

		private void OnPlayerDied(FinalPlayerDied e)
		{
			FinalPlayer player = this.GetPlayerFromGuid<FinalPlayer>(e.guid);
			// The Contains check stops a guid from being eliminated twice, and the round-ended
			// flag stops eliminations after results are set. Players who can respawn are never
			// removed, but the round-end check below runs for every death.
			if (!b_RoundEnded && m_RemainingPlayers.Contains(e.guid) && player.CanRespawn == false)
			{
				MarkPlayerForElimination(player);
				m_RemainingPlayers.Remove(e.guid);
				UpdateAlivePlayers();
			}

			((FinalGameState)Final.GameState).CheckCanEndRound(player);
		}

		public List<ServerPlayer> ActivePlayers
		{
			get
			{
				return Players.Where(p => !Equals(p.CurrentState, FinalPlayer.EPlayerState.DEAD)).ToList();
			}
		}

		public bool CheckForWinner()
		{
			// Needs exactly one guid; an empty list returns false and sets nothing.
			if (m_RemainingPlayers.Count == 1)
			{
				FinalPlayer player = GetPlayerFromGuid<FinalPlayer>(m_RemainingPlayers[0]);
				player.HasWonGame = true;
				m_FinishedGame = true;
				m_RemainingPlayers.ForEach(guid =>
					{
						AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_CELEBRATE,
							GetPlayerFromGuid<FinalPlayer>(guid).AvatarInfo.AvatarID);
					});
				// Awards the round points and sets the round-ended flag before the game-ended
				// event, so later deaths no longer eliminate anyone.
				SetRoundResultClientStates();
				KNEvents.Instance.Raise(new FinalGameState.GameEndedEvent());
				UpdateAllPlayers<FinalPlayer>(p => { p.HideAllSabotageIcons(); });
				SceneContext.CameraEffectsController.FocusOnTarget(player.cachedTransform);
				return true;
			}
			return false;
		}

		public void ReviveAllPlayers()
		{
			// Gives each player one life and resets them, then refills the remaining list with
			// every guid.
			for (var i = 0; i < PlayerCount; i++)
			{
				((FinalPlayer)Players[i]).NumberOfLives = 1;
				ResetPlayer(Players[i].Guid);
			}

			m_RemainingPlayers = Players.Select(p => p.Guid).ToList();
		}

		public void GameTimerFinished()
		{
			SetRoundResultClientStates();
			UpdateAllPlayers<FinalPlayer>(p => { p.GameTimerFinished(); });
		}

		public void SetRoundResultClientStates()
		{
        // While this is true, OnPlayerDied removes no one from the remaining list.
        b_RoundEnded = true;
			List<string> players = Players.Select(p => p.Guid).ToList();
			foreach (string player in players)
			{
				// Only survivors score: with four players and two still remaining, two events are
				// raised, each adding 1.
				if (!m_RemainingPlayers.Contains(player))
				{
					continue;
				}

				KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
				{
					Addition = 1,
					PlayerIndex = GetPlayerIndex(player),
					RoundNumber = SceneContext.GameState.CurrentRound
				});
			}

			UpdateAllPlayers<FinalPlayer>(p => { p.HideAllSabotageIcons(); });
		}

		private void OnResetGame(FinalGameState.ResetGameEvent e)
		{
        b_RoundEnded = false;
			// Clears the round-end flag and refills the survivors before the players themselves
			// are reset.
			m_RemainingPlayers = Players.Select(p => p.Guid).ToList();
			ResetPlayers();
		}

		public void MarkPlayerForElimination(FinalPlayer playerToEliminate)
		{
			if (!m_PlayersToBeEliminated.Contains(playerToEliminate))
			{
				m_PlayersToBeEliminated.Add(playerToEliminate);
			}
		}

		public void ClearEliminatedPlayers()
		{
			m_PlayersToBeEliminated.Clear();
		}

		public int GetPlayerEliminationCount()
		{
			return m_PlayersToBeEliminated.Count();
		}

		public void RestorePlayersAfterSequence()
		{
			// Listeners hear about the reset before any player is moved; players left with zero
			// lives keep their position and state.
			KNEvents.Instance.Raise(new FinalAboutToResetPlayers());
			for (int i = 0; i < Players.Count; i++)
			{
				FinalPlayer player = (FinalPlayer)Players[i];
				if (player.NumberOfLives > 0) //exclude the ones that lost the game
				{
					SpawnPlayerToPosition(player.Guid);
					player.Reset();
				}
			}

			UpdateAlivePlayers();
		}

		public void IncreaseDeadCounter()
		{
			m_DeadCounter += 1;
		}

		public void DecreaseDeadCounter()
		{
			--m_DeadCounter;
		}

		private void SpawnPlayerToCenter(FinalPlayer player)
		{
			Transform pt = player.cachedTransform;
			// Without a center point, the player keeps its own pose and only its motion is
			// stopped.
			if (m_CenterSpawnPoint != null)
				pt = m_CenterSpawnPoint;

			// A Unity object reference counts as false when it is null or destroyed.
			if (player.cachedRigidbody)
			{
				player.cachedRigidbody.velocity = Vector3.zero;
				player.cachedRigidbody.angularVelocity = Vector3.zero;
			}

			player.cachedTransform.position = pt.position;
			player.cachedTransform.rotation = pt.rotation;
		}

		public void RespawnPlayerInMiddle(FinalPlayer player)
		{
			KNEvents.Instance.Raise(new FinalAboutToResetPlayers());
			SpawnPlayerToCenter(player);
			player.Reset();
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_PUFF_SMOKE);
		}

		public void BeginAuctions(List<BoostType> boosts)
		{
			// Switching to the game spawn manager turns on the index-based branch in
			// GetPlayerSpawnPoint.
			PlayerSpawnManager = m_PlayerSpawnManagerGame;
			PlayerSpawnManager.Init(MyNetworkManager.Instance.GetIngamePlayers().Count);
			ForAllClientStates<FinalClientState>(s =>
				{
					AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SURPRISED,
						GetPlayerFromGuid<FinalPlayer>(s.PlayerGuid).AvatarInfo.AvatarID);
					// Each boost is sent as its numeric enum value: the "D" format turns value 3
					// into "3", which parses to byte 3.
					s.Boosts = boosts.Select(b => byte.Parse(b.ToString("D"))).ToArray();
					// This is the coin total that Initialise topped up before the auction.
					s.MoneyForBidding = GetDataForPlayer(s.PlayerGuid).CoinsCount;
					s.UIState = FinalUIClientStates.AUCTION;
				});

		}

		private void OnPlayerPutBid(Final_PlayerPlaceBidEvent e)
		{
			// A later bid from the same player overwrites the earlier one.
			playersBid[e.PlayerId] = e;
			D.GameLog("FinalPlayerManager: " + GetPlayerFromIndex(e.PlayerId).PlayerData.PlayerName + " bids " + e.Amount + " on stand " + e.Stand);

			CheckWinCondition();
		}

		private void CheckWinCondition(bool allowPlayersWithoutBid = false)
		{
			if (m_AuctionFinished)
			{
				return;
			}

			// Maps each stand to the bid slots tied at that stand's highest amount.
			Dictionary<int, List<int>> winPlayersDictionary = new Dictionary<int, List<int>>();
			bool allPlayersBid = true;
			for (int i = 0; i < playersBid.Length; i++)
			{
				if (playersBid[i] == null)
				{
					// In forced mode, players without a bid are skipped; otherwise a single
					// missing bid ends the scan and no result is raised.
					if (allowPlayersWithoutBid)
					{
						continue;
					}

					allPlayersBid = false;
					break;
				}

				// A bid on stand -1 takes part in no stand but still counts as a placed bid.
				if (playersBid[i].Stand == -1)
				{
					continue;
				}

				// For example, slots 0, 1 and 2 bid 5, 7 and 7 on stand 2: the list becomes [0],
				// then [1] on the higher bid, then [1, 2] on the tie.
				if (winPlayersDictionary.ContainsKey(playersBid[i].Stand))
				{
					int playerIndex = winPlayersDictionary[playersBid[i].Stand][0];
					if (playersBid[i].Amount > playersBid[playerIndex].Amount)
					{
						winPlayersDictionary[playersBid[i].Stand] = new List<int>() { i };
					}
					else if (playersBid[i].Amount == playersBid[playerIndex].Amount)
					{
						winPlayersDictionary[playersBid[i].Stand].Add(i);
					}
				}
				else
				{
					winPlayersDictionary[playersBid[i].Stand] = new List<int>() { i };
				}
			}

			if (allPlayersBid)
			{
				m_AuctionFinished = true;
				// Draws one winner per stand, uniformly among the tied slots (the integer Range
				// excludes its upper bound).
				List<int> winPlayers = winPlayersDictionary.Values.Select(p => p[Random.Range(0, p.Count)]).ToList();
				List<int> winAmounts = new List<int>(winPlayersDictionary.Count);
				List<int> winStand = new List<int>(winPlayersDictionary.Count);
				List<bool> gotBoost = new List<bool>(winPlayersDictionary.Count);
				for (int i = 0; i < winPlayers.Count; i++)
				{
					winAmounts.Add(playersBid[winPlayers[i]].Amount);
					winStand.Add(playersBid[winPlayers[i]].Stand);
					gotBoost.Add(true);
				}

				if (((FinalGameState)Final.GameState).FinalMode == GameSelection.FinalGameMode.On)
				{
					// Here PlayerID is used as the index into playersBid and compared with the
					// winning slot indices.
					List<ServerPlayer> remainingPlayers = Players.Where(p => !winPlayers.Contains(p.PlayerID)).ToList();
					List<int> standsList = new List<int>();
					for (int i = 0; i < ((FinalGameState)Final.GameState).CurrentAuctionRules.ItemsCountInAuction; i++)
					{
						standsList.Add(i);
					}
					for (int i = 0; i < remainingPlayers.Count; i++)
					{
						List<int> availableStands = standsList.Where(s => !winStand.Contains(s)).ToList(); //should always have items here unless not enough players
						if (availableStands.Count > 0)
						{
							winPlayers.Add(remainingPlayers[i].PlayerID);
							if (playersBid[remainingPlayers[i].PlayerID] == null)
							{
								winAmounts.Add(0);
							}
							else
							{
								winAmounts.Add(playersBid[remainingPlayers[i].PlayerID].Amount);
							}
							// Each stand handed out is added to winStand, so the next leftover
							// player's choice shrinks. With three stands and stand 1 won, the
							// first leftover draws from {0, 2} and the next gets the stand left
							// over.
							winStand.Add(availableStands[Random.Range(0, availableStands.Count)]);
							gotBoost.Add(false);
						}
					}
				}

				// The arrays run in parallel, so entry i of each describes the same player; false
				// in GotItemDueToWinningBid marks a stand handed out without a winning bid.
				KNEvents.Instance.Raise(new Final_GameplayResultEvent()
				{
					sender = gameObject,
					PlayerWinnersIndex = winPlayers.ToArray(),
					WinnersBid = winAmounts.ToArray(),
					WinnersStand = winStand.ToArray(),
					GotItemDueToWinningBid = gotBoost.ToArray()
				});
			}
		}

		public void ForceEndAuction()
		{
			// Settles the auction from the bids placed so far; if the auction has already
			// finished, it does nothing.
			CheckWinCondition(true);
		}

		public void CatapultPlayer(int playerId, Transform target, float delay = 2.0f)
		{
			// The camera shakes and the paddles come off before the catapult, which fires after
			// the delay (2 by default).
			this.Final.SpecificCameraController.Shake(0.1f, 0.33f);
			FinalPlayer player = (FinalPlayer)GetPlayerFromIndex(playerId);
			player.DetachAuctionPaddles();
			player.Catapult(target, delay);
		}

		protected override Transform GetPlayerSpawnPoint(ServerPlayer player)
		{
			// The game spawn manager picks a point by the player's position in Players; if it is
			// null, the player's own transform is returned, so the player stays in place.
			if (m_PlayerSpawnManager == m_PlayerSpawnManagerGame)
			{
				if (m_PlayerSpawnManager != null)
				{
					return m_PlayerSpawnManager.GetNextSpawnPoint(Players.IndexOf(player));
				}

				return player.cachedTransform;
			}

			return base.GetPlayerSpawnPoint(player);
		}
	}
}
