using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Wrapper;
using GalvoNor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Frantics.Core
{
	/// <summary>
	/// Loads the scenes of the games: "&lt;name&gt;_server" on the TV, "&lt;name&gt;_client" on
	/// the phone. A game replaces the games loaded before it (the boot objects stay, they are kept
	/// across loads); an additive game (intermezzo, in-minigame auction) goes on top of them.
	/// On the TV a loaded game starts once every player in the game has the level loaded.
	/// </summary>
	public class SceneLoader : BaseGameObject
	{
		#region Events

		/// <summary>
		/// Starts the game of the level LevelId (its index in EnabledGames); every manager of
		/// every loaded level hears it and keeps only its own.
		/// </summary>
		public class StartGameEvent : KNBaseEvent
		{
			public byte LevelId;
		}

		/// <summary>
		/// The game Name is the one shown now; the phone hides the other loaded games.
		/// </summary>
		public class OnGameActivated : KNBaseEvent
		{
			public string Name;
		}

		/// <summary>
		/// Raised when a game begins to load, before its scene exists.
		/// </summary>
		public class OnGameStartedLoading : KNBaseEvent
		{
			public string Name;
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// A game scene that is loaded, in load order.
		/// </summary>
		public class GameEntry
		{
			/// <summary>
			/// The level name, e.g. "Jog".
			/// </summary>
			public string Name;

			/// <summary>
			/// The scene name, e.g. "Jog_server".
			/// </summary>
			public string SceneName;

			public bool Additive;

			/// <summary>
			/// True once StartGameEvent was raised for it.
			/// </summary>
			public bool Started;

			/// <summary>
			/// The scene context at the root of the scene (null if the scene has none).
			/// </summary>
			public BaseSceneContext Context;
		}

		#endregion

		#region Fields

		private static SceneLoader m_Instance = null;

		private List<GameEntry> m_Games = new List<GameEntry>();

		private bool m_IsLoading = false;

		#endregion

		#region Properties

		public static SceneLoader Instance
		{
			get { return m_Instance; }
		}

		/// <summary>
		/// True from the start of a load or unload until its scene is in place.
		/// </summary>
		public bool IsLoading
		{
			get { return m_IsLoading; }
		}

		/// <summary>
		/// The loaded games, in load order; the last one is the one on top.
		/// </summary>
		public List<GameEntry> Games
		{
			get { return m_Games; }
		}

		/// <summary>
		/// The game on top (the last loaded), or null before the first load.
		/// </summary>
		public GameEntry ActiveGame
		{
			get { return m_Games.Count > 0 ? m_Games[m_Games.Count - 1] : null; }
		}

		/// <summary>
		/// The TV's scene context of the game on top, or null (phone, or nothing loaded).
		/// </summary>
		public ServerSceneContext ActiveServerContext
		{
			get
			{
				GameEntry entry = ActiveGame;
				return entry != null ? entry.Context as ServerSceneContext : null;
			}
		}

		#endregion

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			m_Instance = this;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Loads the level's scene for this side, then activates and starts it.
		/// additive: on top of the loaded games instead of replacing them.
		/// useTransition: the TV covers the screen (with the game's instructions) before loading;
		/// the game uncovers it when it starts.
		/// waitForPlayers: the TV starts the game only when every player in the game has it loaded
		/// (AI players always have), and tells it with OnPlayersInLevelReadyEvent.
		/// forceReload: load the scene even when this level is already the one on top.
		/// </summary>
		public IEnumerator LoadGame(string levelName, bool additive, bool useTransition, bool waitForPlayers, bool forceReload)
		{
			while (m_IsLoading)
			{
				yield return null;
			}

			GameEntry current = ActiveGame;
			if (!forceReload && current != null && current.Name == levelName)
			{
				D.CoreWarning("SceneLoader: " + levelName + " is already loaded");
				yield break;
			}

			m_IsLoading = true;

			string sceneName = GetSceneName(levelName);
			D.CoreLog("SceneLoader: loading " + sceneName + (additive ? " (additive)" : string.Empty));
			KNEvents.Instance.Raise(new OnGameStartedLoading() { Name = levelName });

			if (useTransition && NetworkTypeHandler.IsServer && TransitionCover.Instance != null && !TransitionCover.Instance.IsTransitionCoverShowing)
			{
				MiniGame game = EnabledGames.Instance.GetGameByLevelName(levelName);
				yield return TransitionCover.Instance.ShowCover(game, false);
			}

			if (!additive)
			{
				// The scene replaces every loaded game.
				m_Games.Clear();
			}

			yield return SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);

			GameEntry entry = new GameEntry()
			{
				Name = levelName,
				SceneName = sceneName,
				Additive = additive
			};
			m_Games.Add(entry);

			// One frame for the scene's objects to run Start before the game starts.
			yield return null;

			entry.Context = FindContext(levelName);
			m_IsLoading = false;
			D.CoreLog("SceneLoader: loaded " + sceneName);

			if (waitForPlayers && NetworkTypeHandler.IsServer)
			{
				List<PlayerData> players = MyNetworkManager.Instance.GetIngamePlayers();
				while (!players.All(p => IsPlayerInLevel(p, levelName)))
				{
					yield return null;
					players = MyNetworkManager.Instance.GetIngamePlayers();
				}

				D.CoreLog("SceneLoader: " + players.Count + " players ready in " + levelName);
				KNEvents.Instance.Raise(new OnPlayersInLevelReadyEvent(players));
			}

			// The level may have been replaced while waiting for its players.
			if (!m_Games.Contains(entry))
			{
				yield break;
			}

			entry.Started = true;
			KNEvents.Instance.Raise(new OnGameActivated() { Name = levelName });

			D.CoreLog("SceneLoader: starting " + levelName);
			KNEvents.Instance.Raise(new StartGameEvent() { LevelId = EnabledGames.Instance.GetMinigameIndex(levelName) });
		}

		/// <summary>
		/// Unloads an additive game; the game under it becomes the active one again.
		/// </summary>
		public IEnumerator UnloadGame(string levelName)
		{
			while (m_IsLoading)
			{
				yield return null;
			}

			GameEntry entry = m_Games.LastOrDefault(g => g.Name == levelName);
			if (entry == null)
			{
				D.CoreError("SceneLoader: can't unload " + levelName + ", it is not loaded");
				yield break;
			}

			m_IsLoading = true;
			D.CoreLog("SceneLoader: unloading " + entry.SceneName);

			m_Games.Remove(entry);
			yield return SceneManager.UnloadSceneAsync(entry.SceneName);

			m_IsLoading = false;

			GameEntry active = ActiveGame;
			if (active != null)
			{
				KNEvents.Instance.Raise(new OnGameActivated() { Name = active.Name });
			}
		}

		/// <summary>
		/// The scene of the level for this side: "Jog_server" on the TV, "Jog_client" on the phone.
		/// </summary>
		public static string GetSceneName(string levelName)
		{
			return NetworkTypeHandler.IsServer
				? EssentialSceneNames.GetServerSceneName(levelName)
				: EssentialSceneNames.GetClientSceneName(levelName);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A player has the level when the AI plays for them, or when their phone reported it
		/// among its loaded levels.
		/// </summary>
		private static bool IsPlayerInLevel(PlayerData player, string levelName)
		{
			if (player.IsControlledByAI)
			{
				return true;
			}

			return player.LoadedLevels != null &&
			       (player.LoadedLevels.Contains(levelName) || player.LoadedLevels.Contains(EssentialSceneNames.GetClientSceneName(levelName)));
		}

		private static BaseSceneContext FindContext(string levelName)
		{
			return FindObjectsOfType<BaseSceneContext>().FirstOrDefault(c => c.LevelName == levelName);
		}

		#endregion
	}
}
