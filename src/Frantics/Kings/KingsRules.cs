/*
 * Holds the tunable numbers for the Kings mode as a ScriptableObject asset made through the Create
 * menu, with timers, input thresholds, hill, club, spring and tutorial values. Other components
 * read it through the static Instance or KingsSceneContext.KingsRules.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Kings {
		/// <summary>
		/// Kings game rules
		/// </summary>
	[CreateAssetMenu(menuName = "Game rules/Kings")]
	public class KingsRules : GameRules {

		private static KingsRules m_CurrentRules = null;
		/// <summary>
		/// Looks up the rules on first use, preferring the server KingsSceneContext and falling
		/// back to KingsClientSceneContext, and caches them in a static field. If neither context
		/// exists, the fallback dereferences null and throws.
		/// </summary>
		public static KingsRules Instance {
			get {
				if (m_CurrentRules == null) {
					KingsSceneContext server = GameObject.FindObjectOfType<KingsSceneContext>();
					m_CurrentRules = server == null ? GameObject.FindObjectOfType<KingsClientSceneContext>().KingsRules : server.KingsRules;
				}
				return m_CurrentRules;
			}
		}

		[Header("Timers")]
		public float WinDelayTime = 3;
		public float WinMeterSpeedupPerSecond = 0.01f;
		public float WinMeterSpeedupMax = 2.0f;

		[Header("Animation")]
		public float WalkInputThreshold = 0.1f;
		public float WalkVibrationInterval = 1.0f;
		public float RunInputThreshold = 0.3f;
		public float RunVibrationInterval = 0.7f;
		public float SprintThreshold = 0.5f;
		public float SprintVibrationInterval = 0.5f;

		[Header("Hill")]
		public int NumberOfPlayersOnHill = 2;

		[Header("Juggling club settings")]
		public float JugglingClubForcePower = 15.0f;
		public float JugglingClubTorquePower = 3;
		/// <summary>
		/// This has no field initializer, so its default of (10,35) comes only from the
		/// constructor.
		/// </summary>
		public Vector2 PlayerVsPlayerExtraForce;
		public float SpringPower = 1.0f;

		[Header("Control")]
		public bool LauncherOnTop = false;

		[Header("Tutorial")]
		public float ShootStepMaxTime = 10;
		public float PlatformReminderTime = 12;
		public float WinningReminderTime = 40;

		[Header("Interupt")]
		public float InterruptTimer = 20.0f;

		[Header("Tesla hat boost")]
		public float SpeedUpWinMeter = 1.8f;

		[Header("Tutorial")]
		public float MovemenPracticeTime = 3;
		public float SecundaryControlDurationTime = 5;
		public float SecundaryControlHoldTime = 1;
		public float BatPracticeTime = 8;
		public float CanonPracticeTime = 8;

		/// <summary>
		/// The constructor runs after the field initializers, so its values are the defaults a new
		/// asset gets. Serialized asset values replace them when the asset loads.
		/// </summary>
		public KingsRules() {
			WinDelayTime = 3.0f;
			WinMeterSpeedupPerSecond = 0.01f;
			WinMeterSpeedupMax = 2.0f;

			WalkInputThreshold = 0.1f;
			WalkVibrationInterval = 1.0f;

			RunInputThreshold = 0.3f;
			RunVibrationInterval = 0.7f;

			SprintThreshold = 0.5f;
			SprintVibrationInterval = 0.5f;

			NumberOfPlayersOnHill = 2;

			JugglingClubForcePower = 15.0f;
			JugglingClubTorquePower = 3.0f;

			PlayerVsPlayerExtraForce = new Vector2(10.0f, 35.0f);

			SpringPower = 1.0f;

			ShootStepMaxTime = 10;
			PlatformReminderTime = 12;
			WinningReminderTime = 40;

			InterruptTimer = 20.0f;

			SpeedUpWinMeter = 1.8f;

			MovemenPracticeTime = 3;
			SecundaryControlDurationTime = 5;
			SecundaryControlHoldTime = 1;

			BatPracticeTime = 8;

			CanonPracticeTime = 8;
		}
	}
}
