/*
 * Static helper that turns game and device happenings into analytics event objects and raises each
 * one through KNEvents.Instance. Most methods copy their arguments into one event, and a few add
 * shared context. UniqueGameId and m_GameStartTime tie one game together: call GenerateNewGameId,
 * then SendGameStart, then SendGameEnd. That way both events carry the same id, and the end event
 * gets the time since the start. Build and platform details come from RuntimeBuildSettings,
 * Application and SystemInfo.
 */
using System;
using UnityEngine;
using LansaRex.PS4;
using LansaRex.Build;
using GalvoNor;
using System.Collections.Generic;
using Frantics.Core;
using Frantics.Avatars;

namespace Frantics.PELLERIXGameAnalytics
{
	public class WWSGAHelper
	{
		public static string BuildVersion {
			get {
				return RuntimeBuildSettings.RuntimeInstance.AppVersion;
			}
		}

		public static string Environment {
			get {
				// Development builds report "sp-int" and all other builds "np".
				return RuntimeBuildSettings.RuntimeInstance.IsDevelopment ? "sp-int" : "np";
			}
		}

		/// <summary>
		/// On PS4 the issuer is the environment string. Android and iPhone report their platform
		/// name, and any other platform reports "Unknown".
		/// </summary>
		public static string IssuerId {
			get { 
				if (Application.platform == RuntimePlatform.PS4) {
					return Environment;
				} else if (Application.platform == RuntimePlatform.Android) {
					return "Android";
				} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					return "iOS";
				} else {
					return "Unknown";
				}
			}
		}

		public static string UniqueSessionId { get; set; }
		/// <summary>
		/// Read by SendDeviceConnected; whatever value it holds at that moment, null included, is
		/// sent as "ps4_session_id".
		/// </summary>
		public static string PSSessionIdOnClient { get; set; }
		public static string UniqueGameId { get; set; }

		/// <summary>
		/// Time.time from the last SendGameStart. It stays 0 until then, so an earlier SendGameEnd
		/// measures from the start of the app.
		/// </summary>
		private static float m_GameStartTime;

		public static void GenerateNewGameId()
		{
			// A GUID as its 32 hex digits without hyphens; it stays the same across SendGameStart
			// and SendGameEnd until it is generated again.
			UniqueGameId = Guid.NewGuid().ToString().Replace("-", String.Empty);
		}

		/// <summary>
		/// Console startup sends boot, user profile, a network profile with the NAT type from the
		/// PS4 plugin, and then a plus status event.
		/// </summary>
		public static void SendStartupData()
		{
			KNEvents.Instance.Raise(new BootStartEvent() { 
				BuildVersion = BuildVersion,
				IssuerId = IssuerId
			});
			KNEvents.Instance.Raise(new UserProfileEvent() { 
			});

			int natType = PS4InfoPlugin.GetPS4NatType();
			D.CoreLog ("NATType: " + natType);
			KNEvents.Instance.Raise(new NetworkProfileEvent() {
				NatType = natType
			});

			KNEvents.Instance.Raise (new PlusStatusEvent ());
		}

		/// <summary>
		/// Mobile startup sends the same boot and profile events, but the network profile has no
		/// NAT type and no plus status event follows.
		/// </summary>
		public static void SendStartupMobileData()
		{
			KNEvents.Instance.Raise(new BootStartEvent() { 
				BuildVersion = BuildVersion,
				IssuerId = IssuerId
			});

			KNEvents.Instance.Raise(new UserProfileEvent() { 
			});

			// No NAT type on mobile
			KNEvents.Instance.Raise(new NetworkProfileEvent() {
			});
		}

		/// <summary>
		/// Records the start time that SendGameEnd uses; selection must not be null, since its Mode
		/// and string form are read.
		/// </summary>
		public static void SendGameStart( GameSelection selection, string entryPoint, int playerCount, bool hotspotEnabled )
		{
			m_GameStartTime = Time.time;
			KNEvents.Instance.Raise(new GameStartEvent() {
				GameId = UniqueGameId,
				Mode = selection.Mode.ToString(),
				LevelId = selection.ToString(),
				EntryPoint = entryPoint,
				PlayerCount = playerCount,
				HotspotEnabled = hotspotEnabled
			});
		}

		public static void SendGameEnd ( GameSelection selection, int playerCount, bool isCompleted )
		{
			// A null selection gives an empty Mode and LevelId. Duration is in whole seconds,
			// truncated: a start at 12.5 s and an end at 100.2 s gives 87.
			KNEvents.Instance.Raise(new GameEndEvent() {
				GameId = UniqueGameId,
				Mode = selection != null ? selection.Mode.ToString() : String.Empty,
				LevelId = selection != null ? selection.ToString() : String.Empty,
				PlayerCount = playerCount,
				Duration = (int) (Time.time - m_GameStartTime),
				IsCompleted = isCompleted
			});
		}

		/// <summary>
		/// severity and content default to empty strings when left out.
		/// </summary>
		public static void SendUx (string messageType, string severity = "", string content = "")
		{
			KNEvents.Instance.Raise(new UXEvent() {
				MessageType = messageType,
				Severity = severity,
				Content = content
			});
		}

		public static void SendMenuScreen( string menuScreenId )
		{
			KNEvents.Instance.Raise(new MenuScreenEvent() {
				MenuScreenId = menuScreenId
			});
		}

		public static void SendReward (string rewardId)
		{
			KNEvents.Instance.Raise(new RewardEvent() {
				RewardId = rewardId
			});
		}

		public static void SendMilestone (string milestoneId)
		{
			KNEvents.Instance.Raise(new MilestoneEvent() {
				MilestoneId = milestoneId
			});
		}

		public static void SendMinigameStarted ( string levelName )
		{
			// A generic message event: MessageType names it and Data holds its fields, here under
			// the key "minigame".
			KNEvents.Instance.Raise(new AnalyticsMessageEvent() {
				MessageType = "MinigameStarted",
				Data = new Dictionary<string, object> {
					{"minigame", levelName}
				}
			});
		}

		public static void SendMinigameFinished(string levelName, int winnerCount)
		{
			KNEvents.Instance.Raise(new AnalyticsMessageEvent() {
				MessageType = "MinigameFinished",
				Data = new Dictionary<string, object> {
					{"minigame", levelName},
					{"winner_count", winnerCount}
				}
			});
		}

		public static void SendCreditsViewed( int duration)
		{
			KNEvents.Instance.Raise (new CreditsViewedEvent() {
				Duration = duration
			});
		}

		public static void SendSettings ()
		{
			// Volumes are multiplied by 100 and truncated, so 0.755 becomes 75.
			KNEvents.Instance.Raise (new SettingsEvent() {
				SFXVol = (int) (ServerPrefs.Instance.SFXVolume * 100f),
				MusicVol = (int) (ServerPrefs.Instance.MusicVolume * 100f),
				TutorialMode = ServerPrefs.Instance.TutorialMode,
				SubtitlesEnabled = ServerPrefs.Instance.SubtitlesEnabled,
				VOVol = (int) (ServerPrefs.Instance.VOVolume * 100f)
			});
		}

		public static void SendNetworkConditions ( int duration, string problemStatus, string problemType)
		{
			KNEvents.Instance.Raise (new NetworkConditionsEvent() {
				Duration = duration,
				ProblemStatus = problemStatus,
				ProblemType = problemType
			});
		}

		public static void SendDeviceNetworkStats (int sent, int received, int resent, int efficiency)
		{
			KNEvents.Instance.Raise(new DeviceNetworkStatsEvent() {
				Sent = sent,
				Received = received, 
				Resent = resent,
				Efficiency = efficiency
			});
		}

		public static void SendDeviceDisconnected (string reason)
		{
			KNEvents.Instance.Raise(new DeviceDisconnectedEvent() {
				Reason = reason
			});
		}

		public static void SendDeviceConnected ()
		{
			KNEvents.Instance.Raise(new AnalyticsMessageEvent() {
				MessageType = "DeviceConnected",
				Data = new Dictionary<string, object> {
					{ "ps4_session_id", PSSessionIdOnClient }
				}
			});
		}

		/// <summary>
		/// Arguments left out send an empty response and a time of -1.
		/// </summary>
		public static void SendTutorial ( string flowId, string userResponse = "", int timeSpent = -1 )
		{
			KNEvents.Instance.Raise(new TutorialEvent() {
				FlowId = flowId,
				UserResponse = userResponse,
				TimeSpent = timeSpent
			});
		}

		public static void SendWiFiDirect ( bool enabled )
		{
			KNEvents.Instance.Raise(new WiFiDirectEvent() {
				Enabled = enabled
			});
		}

		public static void SendPS4Backgrounded ( bool isBackgrounded )
		{
			KNEvents.Instance.Raise(new PS4BackgroundedEvent() {
				IsBackgrounded = isBackgrounded
			});
		}

		public static void SendDeviceConfirmedProfile ( string playerName, int animalId, string sessionId, string gameId)
		{
			// The animal comes from the local player's avatar id and falls back to DUMMY when no
			// avatar matches.
			AvatarInfo avatar = AvatarDistributor.Instance.GetAvatarFromId(PlayerData.LocalData.AvatarId);
			string animal = avatar != null ? avatar.AnimalType.ToString() : AvatarInfo.EAnimalType.DUMMY.ToString();

			KNEvents.Instance.Raise(new DeviceConfirmedProfileEvent() {
				PlayerName = playerName,
				AnimalType = animal,
				PS4SessionID = sessionId,
				PS4GameID = gameId
			});
		}

		public static void SendDeviceInteraction()
		{
			KNEvents.Instance.Raise(new DeviceInteractionEvent());
		}

		public static void SendPS4Connectivity( string connectionResult, string connectionDetail, int duration)
		{
			KNEvents.Instance.Raise(new PS4ConnectivityEvent() {
				ConnectionResult = connectionResult,
				ConnectionDetail = connectionDetail,
				Duration = duration
			});
		}

		public static void SendDeivceReconnectedToGame (int duration)
		{
			KNEvents.Instance.Raise(new DeviceReconnectedToGameEvent() {
				Duration = duration
			});
		}

		public static void SendDeviceFailedToSendEvents ( int numberFailedAttempts )
		{
			KNEvents.Instance.Raise(new DeviceFailedToSendEventsEvent() {
				NumberFailedAttempts = numberFailedAttempts
			});
		}

		public static void SendDeviceBackgrounded ( bool isBackgrounded )
		{
			KNEvents.Instance.Raise(new DeviceBackgroundedEvent() {
				IsBackgrounded = isBackgrounded
			});
		}

		public static void SendDeviceProfile ()
		{
			// The resolution is sent as width and height joined by "x", such as "1920x1080".
			KNEvents.Instance.Raise(new DeviceProfileEvent() {
				DeviceModel = SystemInfo.deviceModel,
				DeviceMemory = SystemInfo.systemMemorySize,
				DeviceOs = SystemInfo.operatingSystem,
				DeviceGraphicsChip = SystemInfo.graphicsDeviceName,
				DeviceScreenResolution = string.Join("x", new[] { Screen.currentResolution.width.ToString(), Screen.currentResolution.height.ToString() })
			});
		}

		public static void SendContentReceived()
		{
			KNEvents.Instance.Raise(new ContentReceivedEvent());
		}

		public static void SendAITestRunnerEvent( string testId )
		{
			KNEvents.Instance.Raise(new AITestRunnerEvent() {
				TestId = testId
			});
		}
	}
}
