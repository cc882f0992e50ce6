using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.UIServer;
using Frantics.Walk;
using Frantics.Wrapper;
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	/// <summary>
	/// Owner of the session on the TV: from the lobby's pack (a GameSelection) it builds the list
	/// of levels — the walk between games, each minigame, the intermezzos per IntermezzoMode, the
	/// final per FinalMode, then the end — and loads them one after the other through SceneLoader
	/// as each one completes. It also hands the walk's avatars to an intermezzo on top of it,
	/// runs the auctions inside a minigame, and restarts the whole game.
	/// On start it loads the lobby.
	/// </summary>
	public class FlowManager : BaseGameObject
	{
		#region Fields

		private static FlowManager m_Instance = null;

		[SerializeField, Tooltip("The level loaded when the program starts and after a restart")]
		private string m_FirstLevel = EssentialSceneNames.SCENE_CUSTOMIZATION;

		private GameSelection m_GameSelection = null;

		/// <summary>
		/// The levels of the session in play order; m_CurrentLevelIndex is the one reached.
		/// </summary>
		private List<MinigameConfig> m_Levels = new List<MinigameConfig>();
		private int m_CurrentLevelIndex = -1;

		/// <summary>
		/// The config of the level on top (the one playing).
		/// </summary>
		private MinigameConfig m_ActiveConfig = null;

		/// <summary>
		/// The config of every level loaded, by level name, for the scenes to read on wake.
		/// </summary>
		private Dictionary<string, MinigameConfig> m_LoadedConfigs = new Dictionary<string, MinigameConfig>();

		private MinigameConfig m_LastMinigameConfig = null;

		/// <summary>
		/// The minigame paused under an in-minigame auction, and its config.
		/// </summary>
		private ServerSceneContext m_LastMinigameContext = null;
		private MinigameConfig m_ConfigBeforeIntermezzo = null;

		private List<string> m_GamesPlayedHistory = new List<string>();
		private int m_MinigamesPlayed = 0;
		private Dictionary<BoostType, int> m_SabotageCounts = new Dictionary<BoostType, int>();

		private WalkGameState m_WalkGameState = null;

		private bool m_RestartInProgress = false;

		/// <summary>
		/// Where the intermezzo rotation of the session goes on.
		/// </summary>
		private int m_NextIntermezzo = 0;

		#endregion

		#region Properties

		public static FlowManager Instance
		{
			get { return m_Instance; }
		}

		/// <summary>
		/// The pack of the session; null in the lobby before the first session.
		/// </summary>
		public GameSelection GameSelection
		{
			get { return m_GameSelection; }
		}

		/// <summary>
		/// The session plays its pack in order; false in a debug session, where the players pick
		/// every game on the walk.
		/// </summary>
		public bool IsFullGame
		{
			get { return m_GameSelection != null && m_GameSelection.Mode != GameSelection.GameMode.DEBUG_SESSION; }
		}

		/// <summary>
		/// True when the AI plays for every player in the game, so nobody is there to press a
		/// button and the flow goes on by itself.
		/// </summary>
		public bool AutoAIFlow
		{
			get
			{
				List<PlayerData> players = MyNetworkManager.Instance.GetIngamePlayers();
				return players.Count > 0 && players.All(p => p.IsAI);
			}
		}

		public int PlayerCount
		{
			get { return MyNetworkManager.Instance.GetIngamePlayers().Count; }
		}

		/// <summary>
		/// Set by the game state when the level's game has started.
		/// </summary>
		public bool IsGameStarted { get; set; }

		/// <summary>
		/// From RestartGame until the first level after it is loaded.
		/// </summary>
		public bool RestartInProgress
		{
			get { return m_RestartInProgress; }
		}

		/// <summary>
		/// Minigames completed in this session (intermezzos, the final and the end not counted).
		/// </summary>
		public int MinigamesPlayed
		{
			get { return m_MinigamesPlayed; }
		}

		/// <summary>
		/// The walk animation of the pack's how-to-win section that plays after the number of
		/// minigames played so far, or null when none.
		/// </summary>
		public string HowToWinAnimationId
		{
			get
			{
				if (m_GameSelection == null || !m_GameSelection.CanPlayGameHowToWin || m_GameSelection.CustomHowToWinDefinitions == null)
				{
					return null;
				}

				GameSelection.HowToWinDefinition definition = m_GameSelection.CustomHowToWinDefinitions.FirstOrDefault(d => d.PlayAfterMinigameNumber == m_MinigamesPlayed);
				return definition != null && !string.IsNullOrEmpty(definition.WalkAnimationId) ? definition.WalkAnimationId : null;
			}
		}

		public bool HasPlayedSabotageTutorialInCurrentPack { get; set; }

		public bool HasPlayedAuctionTutorialInCurrentPack { get; set; }

		/// <summary>
		/// The config of the last minigame completed in this session, or null.
		/// </summary>
		public MinigameConfig LastMinigameConfig
		{
			get { return m_LastMinigameConfig; }
		}

		/// <summary>
		/// The minigame paused under the running in-minigame auction, or null.
		/// </summary>
		public ServerSceneContext LastMinigameContext
		{
			get { return m_LastMinigameContext; }
		}

		#endregion

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			m_Instance = this;

			KNEvents.Instance.AddListener<SceneLoader.OnGameActivated>(OnGameActivated);
		}

		protected override void Start()
		{
			base.Start();

			LoadLevel(new MinigameConfig(m_FirstLevel) { Mode = EGameMode.NORMAL, UseTransition = false });
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			KNEvents.Instance.RemoveListener<SceneLoader.OnGameActivated>(OnGameActivated);

			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}

		#endregion

		#region Session

		/// <summary>
		/// Starts a session of the pack: the connected players join the game, sign-in closes,
		/// and the first level of the pack's list loads.
		/// </summary>
		public void StartSession(GameSelection selection)
		{
			D.CoreLog("FlowManager: starting session " + selection.Title + " (" + selection.Mode + "): " + selection);

			ResetSession();
			m_GameSelection = selection;
			m_Levels = BuildLevelList(selection);
			D.CoreLog("FlowManager: levels " + string.Join(", ", m_Levels.Select(l => l.LevelName + (l.IsTutorial ? " (tutorial)" : string.Empty)).ToArray()));

			ServerPrefs prefs = ServerPrefs.Instance;
			prefs.GameStartedCount++;
			if (selection.Mode == GameSelection.GameMode.FOX_PICKS)
			{
				prefs.AddPlayCountFoxPick(selection.FoxPicksID);
			}
			prefs.Save();

			foreach (PlayerData player in MyNetworkManager.Instance.GetPlayers(true, false))
			{
				player.InGame = true;
			}
			MyNetworkManager.Instance.SignInPlayersEnabled = false;
			UIOptions.Instance.EnableRestart(true);

			LoadLevel(GetNextLevel());
		}

		/// <summary>
		/// Copy of the names of the minigames completed in this session, in play order.
		/// </summary>
		public List<string> GetGamesPlayedHistory()
		{
			return new List<string>(m_GamesPlayedHistory);
		}

		/// <summary>
		/// Counts a sabotage of the given type in this session; returns the count with this one.
		/// </summary>
		public int IncrementSabogateCount(BoostType boostType)
		{
			int count;
			m_SabotageCounts.TryGetValue(boostType, out count);
			count++;
			m_SabotageCounts[boostType] = count;
			return count;
		}

		/// <summary>
		/// Back to the start: every holder of session data resets it (RestartFullGameEvent), the
		/// players leave the game and the lobby loads. An automatic restart (nobody at the
		/// controls) plays the same pack again instead.
		/// </summary>
		public void RestartGame(bool automatic)
		{
			if (m_RestartInProgress)
			{
				D.CoreWarning("FlowManager: restart already in progress");
				return;
			}

			D.CoreLog("FlowManager: restarting the game" + (automatic ? " (automatic)" : string.Empty));
			m_RestartInProgress = true;

			GameSelection previousSelection = m_GameSelection;

			KNEvents.Instance.Raise(new RestartFullGameEvent());

			ResetSession();
			MyNetworkManager.Instance.SignInPlayersEnabled = true;
			UIOptions.Instance.EnableRestart(false);

			if (automatic && previousSelection != null)
			{
				StartSession(previousSelection);
			}
			else
			{
				LoadLevel(new MinigameConfig(m_FirstLevel) { Mode = EGameMode.NORMAL });
			}
		}

		#endregion

		#region Levels

		/// <summary>
		/// The minigame data of the level on top (the lobby's "Cust" before a session), or a
		/// default MiniGame before the first load.
		/// </summary>
		public MiniGame GetActiveGame()
		{
			if (m_ActiveConfig == null)
			{
				return new MiniGame();
			}

			return EnabledGames.Instance.GetGameByLevelName(m_ActiveConfig.LevelName);
		}

		/// <summary>
		/// The config the flow loaded the level with; a level loaded outside the flow gets a
		/// normal one.
		/// </summary>
		public MinigameConfig GetConfigForLoadedLevel(string levelName)
		{
			MinigameConfig config;
			if (!m_LoadedConfigs.TryGetValue(levelName, out config))
			{
				D.CoreWarning("FlowManager: " + levelName + " was not loaded by the flow, it plays in normal mode");
				config = new MinigameConfig(levelName) { Mode = EGameMode.NORMAL };
				m_LoadedConfigs[levelName] = config;
			}

			return config;
		}

		/// <summary>
		/// Moves on to the next level of the session and returns it; null after the last one.
		/// </summary>
		public MinigameConfig GetNextLevel()
		{
			if (m_CurrentLevelIndex + 1 >= m_Levels.Count)
			{
				D.CoreWarning("FlowManager: no level after " + (m_ActiveConfig != null ? m_ActiveConfig.LevelName : "the start"));
				return null;
			}

			m_CurrentLevelIndex++;
			return m_Levels[m_CurrentLevelIndex];
		}

		/// <summary>
		/// Skips the walk entries that follow, so that the next level is a game.
		/// </summary>
		public void SkipLevelsUntilMinigame()
		{
			while (m_CurrentLevelIndex + 1 < m_Levels.Count && m_Levels[m_CurrentLevelIndex + 1].LevelName == EssentialSceneNames.SCENE_WRAPPER)
			{
				m_CurrentLevelIndex++;
			}
		}

		/// <summary>
		/// The next minigame or final of the session, skipping walks and intermezzos; with
		/// includeCurrent the level reached now counts too. The last level when none is left.
		/// </summary>
		public MinigameConfig GetNextNonItermezzoLevel(bool includeCurrent)
		{
			int start = includeCurrent ? Mathf.Max(m_CurrentLevelIndex, 0) : m_CurrentLevelIndex + 1;
			for (int i = start; i < m_Levels.Count; i++)
			{
				GameType type = m_Levels[i].Minigame.GameType;
				if (type == GameType.Minigame || type == GameType.Final)
				{
					return m_Levels[i];
				}
			}

			if (m_Levels.Count > 0)
			{
				return m_Levels[m_Levels.Count - 1];
			}

			return m_ActiveConfig ?? new MinigameConfig(m_FirstLevel);
		}

		/// <summary>
		/// Loads the level through SceneLoader; the level becomes the one on top.
		/// </summary>
		public void LoadLevel(MinigameConfig config)
		{
			int index = m_Levels.IndexOf(config);
			if (index >= 0)
			{
				m_CurrentLevelIndex = index;
			}

			m_LoadedConfigs[config.LevelName] = config;
			m_ActiveConfig = config;
			m_LastMinigameContext = null;
			IsGameStarted = false;

			D.CoreLog("FlowManager: loading level " + config.LevelName + (config.IsTutorial ? " (tutorial)" : string.Empty));
			// A restart loads its level even when that level is the one on top.
			SceneLoader.Instance.StartCoroutine(SceneLoader.Instance.LoadGame(config.LevelName, config.LoadAdditively, config.UseTransition, true, m_RestartInProgress));
		}

		/// <summary>
		/// The level's game is over: the session takes note of it and loads the next level.
		/// </summary>
		public void CompleteLevel(string levelName, List<string> winners = null, bool isFinal = false)
		{
			D.CoreLog("FlowManager: level " + levelName + " complete" + (isFinal ? " (final)" : string.Empty)
				+ (winners != null ? ", winners: " + string.Join(", ", winners.ToArray()) : string.Empty));

			MiniGame game = EnabledGames.Instance.GetGameByLevelName(levelName);
			if (game.GameType == GameType.Minigame)
			{
				m_MinigamesPlayed++;
				m_GamesPlayedHistory.Add(levelName);
				m_LastMinigameConfig = m_LoadedConfigs.ContainsKey(levelName) ? m_LoadedConfigs[levelName] : new MinigameConfig(levelName);

				ServerPrefs.Instance.AddMinigamePlayCount(levelName);
				ServerPrefs.Instance.Save();
			}

			MinigameConfig next;
			if (IsFullGame)
			{
				next = GetNextLevel();
			}
			else
			{
				// Players pick every game on the walk, so the walk follows each of them.
				next = new MinigameConfig(EssentialSceneNames.SCENE_WRAPPER) { Mode = EGameMode.NORMAL };
			}

			if (next == null)
			{
				D.CoreLog("FlowManager: the session is over");
				RestartGame(AutoAIFlow);
				return;
			}

			LoadLevel(next);
		}

		#endregion

		#region Intermezzos and hand-off

		/// <summary>
		/// Runs an intermezzo (the auction) on top of the calling minigame between its rounds;
		/// the minigame pauses until UnloadInminigameAuction.
		/// </summary>
		public void StartIntermezzoBetweenRound(string sceneName, ServerSceneContext caller)
		{
			D.CoreLog("FlowManager: " + sceneName + " between the rounds of " + caller.LevelName);

			MinigameConfig config = new MinigameConfig(sceneName)
			{
				Mode = caller.Config.Mode,
				LoadAdditively = true
			};

			m_ConfigBeforeIntermezzo = m_ActiveConfig;
			m_LoadedConfigs[sceneName] = config;
			m_ActiveConfig = config;
			m_LastMinigameContext = caller;

			SceneLoader.Instance.StartCoroutine(SceneLoader.Instance.LoadGame(sceneName, true, config.UseTransition, true, true));
		}

		/// <summary>
		/// Ends the in-minigame auction: its scene goes, the paused minigame comes back and
		/// hears InminigameAuctionFinishedEvent.
		/// </summary>
		public void UnloadInminigameAuction(string sceneName)
		{
			StartCoroutine(UnloadInminigameAuctionRoutine(sceneName));
		}

		/// <summary>
		/// Hands the walk's avatars, widgets and camera to the intermezzo on top of it.
		/// </summary>
		public AdditiveHandOffInfo HandOffActiveScene()
		{
			if (m_WalkGameState == null)
			{
				D.CoreError("FlowManager: no walk to hand off from");
				return null;
			}

			D.CoreLog("FlowManager: walk hands off to " + (m_ActiveConfig != null ? m_ActiveConfig.LevelName : "?"));
			return m_WalkGameState.HandOff();
		}

		public void HandOffCompleted()
		{
			if (m_WalkGameState == null)
			{
				D.CoreError("FlowManager: no walk to complete the hand-off");
				return;
			}

			m_WalkGameState.HandOffCompleted();
		}

		public void SetWalkPaused(bool paused)
		{
			if (m_WalkGameState == null)
			{
				D.CoreError("FlowManager: no walk to pause");
				return;
			}

			m_WalkGameState.SetWalkPaused(paused);
		}

		/// <summary>
		/// The walk of the level list registers itself on wake, and null on destroy.
		/// </summary>
		public void SetWalkGameState(WalkGameState walkGameState)
		{
			m_WalkGameState = walkGameState;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The pack stays until the next session starts, for the scenes still running the
		/// restart.
		/// </summary>
		private void ResetSession()
		{
			m_Levels = new List<MinigameConfig>();
			m_CurrentLevelIndex = -1;
			m_LastMinigameConfig = null;
			m_LastMinigameContext = null;
			m_GamesPlayedHistory.Clear();
			m_MinigamesPlayed = 0;
			m_SabotageCounts.Clear();
			HasPlayedSabotageTutorialInCurrentPack = false;
			HasPlayedAuctionTutorialInCurrentPack = false;
		}

		/// <summary>
		/// The walk before every game; intermezzos (on the walk) after the games per
		/// IntermezzoMode, never after the last one; the final (or the crown auction) per
		/// FinalMode; then the end. A debug session only has the walk, where the players pick.
		/// </summary>
		private List<MinigameConfig> BuildLevelList(GameSelection selection)
		{
			List<MinigameConfig> levels = new List<MinigameConfig>();

			levels.Add(CreateConfig(EssentialSceneNames.SCENE_WRAPPER));
			if (selection.Mode == GameSelection.GameMode.DEBUG_SESSION)
			{
				return levels;
			}

			List<string> intermezzos = FranticsSettings.FlowConfig.GetSelectableIntermezzos(false)
				.Where(n => EnabledGames.Instance.GetGameByLevelName(n).IsValid && !EnabledGames.Instance.GetGameByLevelName(n).disabled)
				.ToList();
			m_NextIntermezzo = intermezzos.Count > 0 ? Random.Range(0, intermezzos.Count) : 0;

			List<string> games = selection.Games;
			for (int i = 0; i < games.Count; i++)
			{
				if (i > 0)
				{
					levels.Add(CreateConfig(EssentialSceneNames.SCENE_WRAPPER));
				}
				levels.Add(CreateConfig(games[i]));

				bool isLast = i == games.Count - 1;
				if (!isLast && intermezzos.Count > 0 && HasIntermezzoAfter(selection.IntermezzoMode, i))
				{
					levels.Add(CreateConfig(EssentialSceneNames.SCENE_WRAPPER));
					levels.Add(CreateConfig(intermezzos[m_NextIntermezzo % intermezzos.Count]));
					m_NextIntermezzo++;
				}
			}

			if (selection.FinalMode == GameSelection.FinalGameMode.On)
			{
				levels.Add(CreateConfig(EssentialSceneNames.SCENE_WRAPPER));
				levels.Add(CreateConfig(EssentialSceneNames.SCENE_FINAL));
			}
			else if (selection.FinalMode == GameSelection.FinalGameMode.CrownAuction)
			{
				levels.Add(CreateConfig(EssentialSceneNames.SCENE_WRAPPER));
				levels.Add(CreateConfig(EssentialSceneNames.SCENE_INTERMEZZO_CROWNAUCTION));
			}

			levels.Add(CreateConfig("End"));
			return levels;
		}

		/// <summary>
		/// On: after every game. Auto: after every second game. Off: never.
		/// </summary>
		private static bool HasIntermezzoAfter(GameSelection.IntermezzosMode mode, int gameIndex)
		{
			switch (mode)
			{
				case GameSelection.IntermezzosMode.On:
				case GameSelection.IntermezzosMode.Highest:
					return true;
				case GameSelection.IntermezzosMode.Auto:
					return gameIndex % 2 == 1;
				default:
					return false;
			}
		}

		/// <summary>
		/// Intermezzos and the crown auction go on top of the walk; a minigame is a tutorial per
		/// the tutorial option (Auto: until it has been played once).
		/// </summary>
		private MinigameConfig CreateConfig(string levelName)
		{
			MiniGame game = EnabledGames.Instance.GetGameByLevelName(levelName);

			MinigameConfig config = new MinigameConfig(levelName);
			config.Mode = game.GameType == GameType.Minigame ? GetMinigameMode(levelName) : EGameMode.NORMAL;
			config.LoadAdditively = game.GameType == GameType.Intermezzo || levelName == EssentialSceneNames.SCENE_INTERMEZZO_CROWNAUCTION;
			config.AuctionsBetweenRounds = game.UsesAuctions;
			return config;
		}

		private static EGameMode GetMinigameMode(string levelName)
		{
			switch ((GameSelection.TutorialMode)ServerPrefs.Instance.TutorialMode)
			{
				case GameSelection.TutorialMode.On:
					return EGameMode.TUTORIAL;
				case GameSelection.TutorialMode.Auto:
					return ServerPrefs.Instance.GetMinigamePlayCount(levelName).PlayCount == 0 ? EGameMode.TUTORIAL : EGameMode.NORMAL;
				default:
					return EGameMode.NORMAL;
			}
		}

		private IEnumerator UnloadInminigameAuctionRoutine(string sceneName)
		{
			D.CoreLog("FlowManager: " + sceneName + " done, back to " + (m_LastMinigameContext != null ? m_LastMinigameContext.LevelName : "?"));

			yield return SceneLoader.Instance.UnloadGame(sceneName);

			ServerSceneContext minigameContext = m_LastMinigameContext;
			m_LastMinigameContext = null;
			m_ActiveConfig = m_ConfigBeforeIntermezzo;
			m_ConfigBeforeIntermezzo = null;

			if (minigameContext != null)
			{
				minigameContext.cachedGameObject.SetActive(true);
			}

			if (TransitionCover.Instance != null && TransitionCover.Instance.IsTransitionCoverShowing)
			{
				TransitionCover.Instance.HideCoverDontWait();
			}

			KNEvents.Instance.Raise(new GameStateBase.InminigameAuctionFinishedEvent());
		}

		/// <summary>
		/// A restart is over once its first level is shown.
		/// </summary>
		private void OnGameActivated(SceneLoader.OnGameActivated e)
		{
			if (m_RestartInProgress)
			{
				m_RestartInProgress = false;
				D.CoreLog("FlowManager: restart done, " + e.Name + " is running");
			}
		}

		#endregion
	}
}
