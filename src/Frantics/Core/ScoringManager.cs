using System.Collections.Generic;
using System.Linq;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;

namespace Frantics.Core
{
	/// <summary>
	/// Keeps the score of the running level: turns OnPlayerGainedPointsEvent into the players'
	/// points per round (PlayerData), names the round winners, gives crowns to the leaders of a
	/// level and names the winners of the whole game by crowns (after a fought final, its winner).
	/// Player indexes are those of the level on top (ServerPlayer.PlayerID).
	/// </summary>
	public class ScoringManager : BaseGameObject
	{
		#region Fields

		private static ScoringManager m_Instance = null;

		#endregion

		#region Properties

		public static ScoringManager Instance
		{
			get { return m_Instance; }
		}

		/// <summary>
		/// The winner of the fought final, who wins the whole game; null until then.
		/// </summary>
		public string FinalWinnerGuid { get; set; }

		/// <summary>
		/// The player manager of the level on top, or null when no level with players is loaded.
		/// </summary>
		private ServerPlayerManager LevelPlayerManager
		{
			get
			{
				ServerSceneContext context = SceneLoader.Instance != null ? SceneLoader.Instance.ActiveServerContext : null;
				return context != null ? context.PlayerManager : null;
			}
		}

		#endregion

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			m_Instance = this;

			KNEvents.Instance.AddListener<OnPlayerGainedPointsEvent>(OnPlayerGainedPoints);
			KNEvents.Instance.AddListener<SceneLoader.StartGameEvent>(OnStartGame);
			KNEvents.Instance.AddListener<RestartFullGameEvent>(OnRestartFullGame);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			KNEvents.Instance.RemoveListener<OnPlayerGainedPointsEvent>(OnPlayerGainedPoints);
			KNEvents.Instance.RemoveListener<SceneLoader.StartGameEvent>(OnStartGame);
			KNEvents.Instance.RemoveListener<RestartFullGameEvent>(OnRestartFullGame);

			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Ends the level's scoring: each player with the most points of the level (more than 0)
		/// gets `crowns` crowns. Returns the guids of those winners.
		/// </summary>
		public List<string> ComputeResults(int crowns)
		{
			List<PlayerData> players = GetLevelPlayers();
			List<PlayerData> winners = GetLeaders(players, p => p.PointsCount);

			foreach (PlayerData player in players)
			{
				bool isWinner = winners.Contains(player);
				player.CrownsInLastLevel = isWinner ? crowns : 0;
				if (isWinner)
				{
					player.CrownsCount += crowns;
				}
			}

			D.CoreLog("ScoringManager: results " + string.Join(", ", players.Select(p => p.PlayerName + " " + p.PointsCount + " points, " + p.CrownsCount + " crowns").ToArray())
				+ "; " + winners.Count + " winner(s) get " + crowns + " crown(s)");

			return winners.Select(p => p.Guid).ToList();
		}

		/// <summary>
		/// The players with the most points in the round (more than 0).
		/// </summary>
		public List<PlayerData> GetRoundWiners(int round)
		{
			return GetLeaders(GetLevelPlayers(), p => p.GetPersistantPointsForRound(round));
		}

		/// <summary>
		/// The player indexes (ServerPlayer.PlayerID) of the round winners.
		/// </summary>
		public List<int> GetRoundWinningPlayerIndexes(int round)
		{
			ServerPlayerManager manager = LevelPlayerManager;
			if (manager == null)
			{
				return new List<int>();
			}

			List<PlayerData> winners = GetRoundWiners(round);
			return manager.Players.Where(p => winners.Contains(p.PlayerData)).Select(p => p.PlayerID).ToList();
		}

		/// <summary>
		/// Positions in the given list of the players with the most points (more than 0).
		/// </summary>
		public IEnumerable<int> GetWinningPlayerIndexes(List<PlayerData> players)
		{
			List<PlayerData> leaders = GetLeaders(players, p => p.PointsCount);
			for (int i = 0; i < players.Count; i++)
			{
				if (leaders.Contains(players[i]))
				{
					yield return i;
				}
			}
		}

		/// <summary>
		/// Guids of the players with the most crowns: the winners of the whole game. Everyone
		/// ties when nobody has a crown. After a fought final, its winner alone.
		/// </summary>
		public IEnumerable<string> GetEndGameWinners(List<PlayerData> players)
		{
			if (players.Count == 0)
			{
				return new List<string>();
			}

			if (players.Any(p => p.Guid == FinalWinnerGuid))
			{
				return new List<string> { FinalWinnerGuid };
			}

			int mostCrowns = players.Max(p => p.CrownsCount);
			return players.Where(p => p.CrownsCount == mostCrowns).Select(p => p.Guid).ToList();
		}

		/// <summary>
		/// The end screen's line naming the winner, or the winners of a tie.
		/// </summary>
		public string GetWonMessage(List<PlayerData> winners)
		{
			List<string> names = winners.Where(p => p != null).Select(p => p.PlayerName).ToList();

			string message;
			if (names.Count == 0)
			{
				message = "END_NoWinner".NapLocalized();
			}
			else if (names.Count == 1)
			{
				message = "END_WinnerSingle".NapLocalized(names[0]);
			}
			else
			{
				string allButLast = string.Join(", ", names.Take(names.Count - 1).ToArray());
				message = "END_WinnerTie".NapLocalized(allButLast, names[names.Count - 1]);
			}

			D.CoreLog("ScoringManager: end of the game: " + message);
			return message;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A new level starts its score from zero; an in-minigame auction keeps the score of the
		/// minigame it pauses.
		/// </summary>
		private void OnStartGame(SceneLoader.StartGameEvent e)
		{
			if (FlowManager.Instance != null && FlowManager.Instance.LastMinigameContext != null)
			{
				return;
			}

			foreach (PlayerData player in MyNetworkManager.Instance.GetPlayers(true, true))
			{
				player.ResetLevelData();
			}
		}

		private void OnRestartFullGame(RestartFullGameEvent e)
		{
			FinalWinnerGuid = null;
		}

		private void OnPlayerGainedPoints(OnPlayerGainedPointsEvent e)
		{
			ServerPlayerManager manager = LevelPlayerManager;
			ServerPlayer player = manager != null ? manager.GetPlayerFromIndex(e.PlayerIndex) : null;
			if (player == null)
			{
				D.CoreError("ScoringManager: no player with index " + e.PlayerIndex + " in the running level");
				return;
			}

			int round = e.RoundNumber != -1 ? e.RoundNumber : manager.SceneContext.GameState.CurrentRound;
			PlayerData data = player.PlayerData;

			int roundPoints = e.OverridePoints ? e.Addition : data.GetPersistantPointsForRound(round) + e.Addition;
			data.SetPersistantRoundPointsForID(round, roundPoints);
			data.PointsCount = data.PersistantPointsPerRound.Values.Sum();

			D.GameLog("ScoringManager: " + data.PlayerName + " has " + roundPoints + " points in round " + round + ", " + data.PointsCount + " in the level");

			KNEvents.Instance.Raise(new OnPlayerPointsChangedEvent()
			{
				PlayerIndex = e.PlayerIndex,
				Points = data.PointsCount
			});
		}

		private List<PlayerData> GetLevelPlayers()
		{
			ServerPlayerManager manager = LevelPlayerManager;
			return manager != null ? manager.GetPlayerDataList() : new List<PlayerData>();
		}

		/// <summary>
		/// The players whose score is the highest, when it is above 0.
		/// </summary>
		private static List<PlayerData> GetLeaders(List<PlayerData> players, System.Func<PlayerData, int> score)
		{
			if (players.Count == 0)
			{
				return new List<PlayerData>();
			}

			int best = players.Max(score);
			if (best <= 0)
			{
				return new List<PlayerData>();
			}

			return players.Where(p => score(p) == best).ToList();
		}

		#endregion
	}
}
