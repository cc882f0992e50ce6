/*
 * Gives scene code one place to reach per-minigame services. Each property looks up its component
 * among this object and its children (or asks FlowManager for the config) on first access, then
 * caches it in the matching field. Because a field is refilled only while it is null, a lookup
 * that found nothing is retried on every later access. A destroyed component, which Unity compares
 * equal to null, is also searched for again. GetComponentInChildren is called without
 * includeInactive, so inactive children are never found.
 */
namespace Frantics.Core {
	public class ServerSceneContext : BaseSceneContext {
		MinigameConfig m_Config = null;
		GameStateBase m_GameState = null;
		Frantics.PlayerComponents.ServerPlayerManager m_PlayerManager = null;
		ServersideClientStateManager m_ServersideClientStateManager = null;

		Frantics.UIServer.UIServerGeneric m_UIServer = null;

		LansaRex.CameraSystem.BaseModularCameraController m_CameraController = null;
		LansaRex.CameraSystem.CameraEffectsController m_CameraEffectsController = null;

		ServerResultScreen m_ServerResults = null;

		ServerSpecificAssets m_ServerSpecificAssets = null;

		Frantics.TheFox.Fox m_Fox = null;

		BaseTutorial m_BaseTutorial = null;

		GalvoNor.AI.AIManager m_AIManager = null;

		public MinigameConfig Config {
			get {
				// The config comes from LevelName at first access and stays cached, so it reflects
				// the level loaded at that moment.
				if ( m_Config == null) {
					m_Config = FlowManager.Instance.GetConfigForLoadedLevel( LevelName);
				}
				return m_Config;
			}
		}

		public GameStateBase GameState {
			get {
				// If several GameStateBase components exist, the first one found in the hierarchy
				// is used.
				if ( m_GameState == null) {
					m_GameState = GetComponentInChildren<GameStateBase>();
				}
				return m_GameState;
			}
		}

		public Frantics.PlayerComponents.ServerPlayerManager PlayerManager {
			get {
				if (m_PlayerManager == null) {
					m_PlayerManager = GetComponentInChildren<Frantics.PlayerComponents.ServerPlayerManager>();
				}
				return m_PlayerManager;
			}
		}

		public ServersideClientStateManager GenericServersideClientStateManager {
			get {
				if (m_ServersideClientStateManager == null) {
					m_ServersideClientStateManager = GetComponentInChildren<ServersideClientStateManager>();
				}
				return m_ServersideClientStateManager;
			}
		}

		public Frantics.UIServer.UIServerGeneric ServerUI {
			get {
				if (m_UIServer == null) {
					m_UIServer = GetComponentInChildren<Frantics.UIServer.UIServerGeneric>();
				}
				return m_UIServer;
			}
		}

		public LansaRex.CameraSystem.BaseModularCameraController CameraController {
			get {
				if ( m_CameraController == null) {
					m_CameraController = GetComponentInChildren<LansaRex.CameraSystem.BaseModularCameraController>();
				}
				return m_CameraController;
			}
		}

		public LansaRex.CameraSystem.CameraEffectsController CameraEffectsController {
			get {
				if ( m_CameraEffectsController == null) {
					m_CameraEffectsController = GetComponentInChildren<LansaRex.CameraSystem.CameraEffectsController>();
				}
				return m_CameraEffectsController;
			}
		}

		public ServerResultScreen ServerResults {
			get {
				if ( m_ServerResults == null) {
					m_ServerResults = GetComponentInChildren<ServerResultScreen>();
				}
				return m_ServerResults;
			}
		}

		public ServerSpecificAssets ServerSpecificAssets {
			get {
				if ( m_ServerSpecificAssets == null) {
					m_ServerSpecificAssets = GetComponentInChildren<ServerSpecificAssets>();
				}
				return m_ServerSpecificAssets;
			}
		}

		public Frantics.TheFox.Fox Fox {
			get {
				if ( m_Fox == null) {
					// Returns null when the scene has no Fox, so callers must check the result.
					m_Fox = GetComponentInChildren<Frantics.TheFox.Fox>();
				}
				return m_Fox;
			}
		}

		public BaseTutorial Tutorial {
			get {
				if ( m_BaseTutorial == null) {
					m_BaseTutorial = GetComponentInChildren<BaseTutorial>();
				}
				return m_BaseTutorial;
			}
		}

		public GalvoNor.AI.AIManager AIManager {
			get {
				if (m_AIManager == null) {
					m_AIManager = GetComponentInChildren<GalvoNor.AI.AIManager>();
				}
				return m_AIManager;
			}
		}
	}
}
