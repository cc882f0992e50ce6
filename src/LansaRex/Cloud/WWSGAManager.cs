using System;
using System.Collections.Generic;
using AnalyticsService;
using Frantics.PELLERIXGameAnalytics;
using GalvoNor;
using LansaRex.Build;

namespace LansaRex.Cloud
{
	/// <summary>
	/// Sends the game's analytics events to the analytics service. WWSGAHelper raises them through
	/// KNEvents; once Initialize has set up the session and SetupCallback has added the listeners,
	/// each raised event goes out with its own values plus the session's common values (user,
	/// session, environment, languages, version). Before that nothing is sent.
	/// </summary>
	public class WWSGAManager
	{
		#region Variables

		private static WWSGAManager m_Instance = null;

		private AnalyticsClient m_Client;
		private Dictionary<string, object> m_SessionParameters = new Dictionary<string, object>();
		private bool m_LogEvents;
		private bool m_CallbacksSetUp;

		#endregion // Variables

		#region Getters/Setters

		/// <summary>
		/// Created on first use.
		/// </summary>
		public static WWSGAManager Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new WWSGAManager();
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// The service client events go to; null before Initialize.
		/// </summary>
		public AnalyticsClient Client
		{
			get { return m_Client; }
		}

		#endregion // Getters/Setters

		#region Methods

		/// <summary>
		/// Opens the session with the build's keys. userId is null on the TV (only a phone sends its
		/// profile id); isRealPlayer is false for the automated phone test, so its events can be
		/// told apart; logEvents also writes each sent event to the log (editor and desktop builds).
		/// </summary>
		public void Initialize(AnalyticsInfo info, string userId, bool isRealPlayer, string environment, string sessionId,
			List<string> languages, bool logEvents, int analyticsVersion)
		{
			m_Client = new AnalyticsClient(info.GameKey, info.SecretKey);
			m_LogEvents = logEvents;

			m_SessionParameters = new Dictionary<string, object>
			{
				{ "user_id", userId },
				{ "real_player", isRealPlayer },
				{ "environment", environment },
				{ "session_id", sessionId },
				{ "languages", string.Join(",", languages) },
				{ "analytics_version", analyticsVersion }
			};

			D.CoreLog("WWSGAManager: session " + sessionId + " (" + environment + ") opened");
		}

		/// <summary>
		/// Adds one listener per analytics event; calling it again adds nothing.
		/// </summary>
		public void SetupCallback()
		{
			if (m_CallbacksSetUp)
			{
				return;
			}
			m_CallbacksSetUp = true;

			Listen<BootStartEvent>("boot_start", e => new Dictionary<string, object>
			{
				{ "build_version", e.BuildVersion },
				{ "issuer_id", e.IssuerId }
			});
			Listen<UserProfileEvent>("user_profile", e => new Dictionary<string, object>());
			Listen<NetworkProfileEvent>("network_profile", e => new Dictionary<string, object>
			{
				{ "nat_type", e.NatType }
			});
			Listen<PlusStatusEvent>("plus_status", e => new Dictionary<string, object>());
			Listen<GameStartEvent>("game_start", e => new Dictionary<string, object>
			{
				{ "game_id", e.GameId },
				{ "mode", e.Mode },
				{ "level_id", e.LevelId },
				{ "entry_point", e.EntryPoint },
				{ "player_count", e.PlayerCount },
				{ "hotspot_enabled", e.HotspotEnabled }
			});
			Listen<GameEndEvent>("game_end", e => new Dictionary<string, object>
			{
				{ "game_id", e.GameId },
				{ "mode", e.Mode },
				{ "level_id", e.LevelId },
				{ "player_count", e.PlayerCount },
				{ "duration", e.Duration },
				{ "is_completed", e.IsCompleted }
			});
			Listen<UXEvent>("ux", e => new Dictionary<string, object>
			{
				{ "message_type", e.MessageType },
				{ "severity", e.Severity },
				{ "content", e.Content }
			});
			Listen<MenuScreenEvent>("menu_screen", e => new Dictionary<string, object>
			{
				{ "menu_screen_id", e.MenuScreenId }
			});
			Listen<RewardEvent>("reward", e => new Dictionary<string, object>
			{
				{ "reward_id", e.RewardId }
			});
			Listen<MilestoneEvent>("milestone", e => new Dictionary<string, object>
			{
				{ "milestone_id", e.MilestoneId }
			});
			// A free-form message is sent under its own type, with its data as the values.
			KNEvents.Instance.AddListener<AnalyticsMessageEvent>(e =>
				Send(e.MessageType, e.Data != null ? new Dictionary<string, object>(e.Data) : new Dictionary<string, object>()));
			Listen<CreditsViewedEvent>("credits_viewed", e => new Dictionary<string, object>
			{
				{ "duration", e.Duration }
			});
			Listen<SettingsEvent>("settings", e => new Dictionary<string, object>
			{
				{ "sfx_volume", e.SFXVol },
				{ "music_volume", e.MusicVol },
				{ "tutorial_mode", e.TutorialMode },
				{ "subtitles_enabled", e.SubtitlesEnabled },
				{ "vo_volume", e.VOVol }
			});
			Listen<NetworkConditionsEvent>("network_conditions", e => new Dictionary<string, object>
			{
				{ "duration", e.Duration },
				{ "problem_status", e.ProblemStatus },
				{ "problem_type", e.ProblemType }
			});
			Listen<DeviceNetworkStatsEvent>("device_network_stats", e => new Dictionary<string, object>
			{
				{ "sent", e.Sent },
				{ "received", e.Received },
				{ "resent", e.Resent },
				{ "efficiency", e.Efficiency }
			});
			Listen<DeviceDisconnectedEvent>("device_disconnected", e => new Dictionary<string, object>
			{
				{ "reason", e.Reason }
			});
			Listen<TutorialEvent>("tutorial", e => new Dictionary<string, object>
			{
				{ "flow_id", e.FlowId },
				{ "user_response", e.UserResponse },
				{ "time_spent", e.TimeSpent }
			});
			Listen<WiFiDirectEvent>("wifi_direct", e => new Dictionary<string, object>
			{
				{ "enabled", e.Enabled }
			});
			Listen<PS4BackgroundedEvent>("ps4_backgrounded", e => new Dictionary<string, object>
			{
				{ "is_backgrounded", e.IsBackgrounded }
			});
			Listen<DeviceConfirmedProfileEvent>("device_confirmed_profile", e => new Dictionary<string, object>
			{
				{ "player_name", e.PlayerName },
				{ "animal_type", e.AnimalType },
				{ "ps4_session_id", e.PS4SessionID },
				{ "ps4_game_id", e.PS4GameID }
			});
			Listen<DeviceInteractionEvent>("device_interaction", e => new Dictionary<string, object>());
			Listen<PS4ConnectivityEvent>("ps4_connectivity", e => new Dictionary<string, object>
			{
				{ "connection_result", e.ConnectionResult },
				{ "connection_detail", e.ConnectionDetail },
				{ "duration", e.Duration }
			});
			Listen<DeviceReconnectedToGameEvent>("device_reconnected_to_game", e => new Dictionary<string, object>
			{
				{ "duration", e.Duration }
			});
			Listen<DeviceFailedToSendEventsEvent>("device_failed_to_send_events", e => new Dictionary<string, object>
			{
				{ "number_failed_attempts", e.NumberFailedAttempts }
			});
			Listen<DeviceBackgroundedEvent>("device_backgrounded", e => new Dictionary<string, object>
			{
				{ "is_backgrounded", e.IsBackgrounded }
			});
			Listen<DeviceProfileEvent>("device_profile", e => new Dictionary<string, object>
			{
				{ "device_model", e.DeviceModel },
				{ "device_memory", e.DeviceMemory },
				{ "device_os", e.DeviceOs },
				{ "device_graphics_chip", e.DeviceGraphicsChip },
				{ "device_screen_resolution", e.DeviceScreenResolution }
			});
			Listen<ContentReceivedEvent>("content_received", e => new Dictionary<string, object>());
			Listen<AITestRunnerEvent>("ai_test_runner", e => new Dictionary<string, object>
			{
				{ "test_id", e.TestId }
			});
		}

		private void Listen<T>(string eventName, Func<T, Dictionary<string, object>> getParameters) where T : KNBaseEvent
		{
			KNEvents.Instance.AddListener<T>(e => Send(eventName, getParameters(e)));
		}

		/// <summary>
		/// Adds the session's values (an event's own value of the same name wins) and hands the
		/// event to the service.
		/// </summary>
		private void Send(string eventName, Dictionary<string, object> parameters)
		{
			foreach (var kvp in m_SessionParameters)
			{
				if (!parameters.ContainsKey(kvp.Key))
				{
					parameters.Add(kvp.Key, kvp.Value);
				}
			}

			m_Client.Send(eventName, parameters);

			if (m_LogEvents)
			{
				D.CoreLog("WWSGAManager: sent " + eventName);
			}
		}

		#endregion // Methods
	}
}
