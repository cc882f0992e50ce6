using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics
{
	/// <summary>
	/// The game's flow and tuning settings, held inline in the FranticsSettings asset
	/// ("Rules/Frantics") and read through FranticsSettings.FlowConfig.
	/// </summary>
	[Serializable]
	public class FlowConfig
	{
		#region Flow

		[Header("Flow")]
		[Tooltip("Minigames the players can pick in packs and quick games")]
		public List<string> SelectableMinigames = new List<string>();

		[Tooltip("Intermezzo scenes that can be played between minigames")]
		[SerializeField]
		private List<string> m_SelectableIntermezzos = new List<string>();

		[Tooltip("The built-in packs shown before the custom packs")]
		[SerializeField]
		private List<GameSelection> m_PresetGameSelections = new List<GameSelection>();

		public bool FastFlow;
		public bool SkipGameIntro;
		public bool AutoReadyForPCClients;
		[Tooltip("Seconds between all players confirming and the next step")]
		public float ResponseDelay = 1f;
		[Tooltip("Seconds between the last ready and the start of the game")]
		public float DelayStartGame = 0.5f;
		[Tooltip("Seconds left in a timed game under which the round counts as the last one")]
		public float MinimumSecondsForLastRound = 5f;

		#endregion

		#region Coins

		[Header("Coins")]
		public int CoinPickupValue = 1;
		public int CoinsGivenBeforeAuctions;

		#endregion

		#region Sabotages

		[Header("Sabotages")]
		[Tooltip("0 uses the cooldown of the game rules")]
		public float SabotageCooldown;
		public float SabotageFirstCooldown = 3f;
		public float SabotageDontEnableForLastSeconds = 5f;
		public float SabotageTutorialDelay = 1f;
		public float SabotageTutorialDuration = 3f;
		public float TimeBeforeSabotageInTutorial = 10f;
		public int RoundBeforeSabotageInTutorial = 1;
		[Tooltip("How many times a sabotage plays its first-time voice line")]
		public int SabotageFisttimesVOTimes = 1;

		#endregion

		#region Gyro

		[Header("Gyro")]
		public Vector3 NeutralRotation = Vector3.zero;
		public float GyroInputRangeFactor = 1f;
		public AnimationCurve GyroGravityMagnitudeFactorCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 1f);
		public float GyroInvertedZThreshold = 0.5f;
		public float GyroInvertedZThresholdAlert = 0.3f;
		public float GyroVibrationOnOffTreshold = 0.05f;
		public long[] GyroVibrationPattern = new long[] { 100, 100 };
		public float GyroMinSendInterval = 0.05f;
		public float ForceCalibrationTime = 1f;

		#endregion

		#region UI

		[Header("UI")]
		public bool HideAllUI;
		public float HeartShrinkDuration = 0.3f;
		public float AimingArrowLerpMultiplier = 10f;
		public float SwipeFadeTime = 0.5f;
		public Color MenuCustomPackTint = Color.white;
		public Color MenuPredefinedPackTint = Color.white;
		public bool SubtitlesInitiallyEnabled;

		#endregion

		#region Audio

		[Header("Audio")]
		public bool PitchRandomization;
		public bool PlayImportantClientVOOnServer;

		#endregion

		#region Client

		[Header("Client")]
		public bool AutoReconnectClient = true;
		public bool ClientSavesPlayerGuid;
		public bool AllowAvatarProps = true;
		public bool AutomatedClientTest;

		#endregion

		#region Debug

		[Header("Debug")]
		public bool RandomExplosions;
		public bool RuntimeRulesTweaking;
		public bool DebugMemoryIssues;
		public bool LocalizationDebug;
		public bool LocalizationLongTextDebug;

		#endregion

		#region Packs

		/// <summary>
		/// The built-in packs followed by the custom packs saved in ServerPrefs, in the order of
		/// the pack menu. A new list on every read.
		/// </summary>
		public List<GameSelection> AvailableGameSelections
		{
			get
			{
				List<GameSelection> selections = new List<GameSelection>(m_PresetGameSelections.Where(s => s != null));
				selections.AddRange(ServerPrefs.Instance.CustomGameSelections);
				return selections;
			}
		}

		/// <summary>
		/// The next built-in fox pick pack: packs never played come first, then the least played
		/// ones; among equals the rotation index saved in ServerPrefs picks. Returns a copy, so
		/// changes for the session leave the pack untouched; null when there is no fox pick pack.
		/// </summary>
		public GameSelection GetMeAFoxPick()
		{
			List<GameSelection> foxPicks = m_PresetGameSelections.Where(s => s != null && s.Mode == GameSelection.GameMode.FOX_PICKS).ToList();
			if (foxPicks.Count == 0)
			{
				D.CoreError("No fox pick pack defined in the flow config");
				return null;
			}

			ServerPrefs prefs = ServerPrefs.Instance;
			int leastPlayed = foxPicks.Min(s => prefs.GetFoxPicksPlayCount(s.FoxPicksID).PlayCount);
			List<GameSelection> candidates = foxPicks.Where(s => prefs.GetFoxPicksPlayCount(s.FoxPicksID).PlayCount == leastPlayed).ToList();

			GameSelection pick = candidates[prefs.CurrentFoxPickIndex % candidates.Count];
			prefs.CurrentFoxPickIndex = (prefs.CurrentFoxPickIndex + 1) % foxPicks.Count;
			prefs.Save();

			D.CoreLog("FlowConfig: fox pick " + pick.Title + " (" + pick + ")");
			return UnityEngine.Object.Instantiate(pick);
		}

		/// <summary>
		/// Names of the intermezzo scenes that can come between minigames; with includeCrownAuction
		/// the crown auction (which ends a pack instead of a final) is listed too.
		/// </summary>
		public List<string> GetSelectableIntermezzos(bool includeCrownAuction)
		{
			List<string> intermezzos = new List<string>(m_SelectableIntermezzos);
			if (includeCrownAuction && !intermezzos.Contains(EssentialSceneNames.SCENE_INTERMEZZO_CROWNAUCTION))
			{
				intermezzos.Add(EssentialSceneNames.SCENE_INTERMEZZO_CROWNAUCTION);
			}
			return intermezzos;
		}

		#endregion
	}
}
