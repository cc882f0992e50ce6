/// <summary>
/// Game rules specific for the Bike game
/// </summary>
using UnityEngine;
using Frantics.Core;
using Frantics.PlayerComponents;

namespace Frantics.Bike
{
	/// <summary>
	/// Rules asset for the bike game. The [CreateAssetMenu] attribute puts it in the Create menu
	/// under "Game rules/Bike", and the values written here are only defaults for a new asset.
	/// </summary>
	[CreateAssetMenu(menuName = "Game rules/Bike")]
	public class BikeRules : GameRules
	{

		private static BikeRules m_CurrentRules;

		/// <summary>
		/// Finds the rules once and caches them in a static field. It looks for a
		/// BikeServerSceneContext first and falls back to the BikeClientSceneContext when there is
		/// none, so one of the two has to be in the scene on first access.
		/// </summary>
		public static BikeRules Instance
		{
			get
			{
				if(m_CurrentRules == null)
				{
					BikeServerSceneContext serverContext = FindObjectOfType<BikeServerSceneContext>();
					m_CurrentRules = (serverContext == null) ? FindObjectOfType<BikeClientSceneContext>().BikeRules : serverContext.BikeRules;
				}
				return m_CurrentRules;
			}
		}

        [Header("Drive aim")]
		public AnimationCurve AssistCenterAffinity;
		public AnimationCurve SpeedCoefByTilt;

		[Header("Avatar")]
		public float AvatarOffsetMagnitude = 75f;
		public float AvatarOrthogonalOffsetMagnitude = 25f;
		public float AvatarHorizontalExtraOffsetMagnitude = 100f;

		[Header("Speed boosts")]
		public float TutorialSpeedCoef = .6f;
		public float FastTrackDelayOnBeginRound = 4f;
		public float DraftDelayOnBeginRound = 4f;
		public float DraftingAccelLimit = 4f;
		public float DraftingAngleLimit = 60f;
		public float BoostExitDuration = 2f;
		public float BoostSpeedAddition = 1.5f;

		[Header("Kill cam")]
		public float InvisibleDeadDelay = 2f;
		/// <summary>
		/// Seconds, added to Time.time by BikePlayerManager, between only one player being left
		/// alive and the end of the round.
		/// </summary>
		public float FirstDeadDelay = 2f;
		public float CameraDeadOffset = 0.1f;
		public float TrackIgnoreRadius = 8f;
		public float ScaredDistance = 3f;
		/// <summary>
		/// Defaults to a flat curve at 1 from 0 to 1, so it has no effect until it is edited.
		/// </summary>
		public AnimationCurve CameraFOVKiller = AnimationCurve.Linear(0, 1, 1, 1);

		[Header("Sabotages")]
		public float MoonshineAngle = 30f;
		public float SabotageSpeedMultiplier = 1.5f;
		public float SabotageSpeedBoostDuration = 1.5f;
		public float BananaForce = 0.2f;
		public float StunDuration = 2f;
		public float FreezeDuration = 1.5f;
		public float MaxAssistCenter = 0.5f;
		public float RoadWidth = 6f;
		public float AssistPrecognition = 0.02f;

		// Movement
		[Header("Movement")]
		[Tooltip("Max speed added to losing player if difference is entire lap")]
		public float MaxSpeedAidByDistance = 5f;
		[Tooltip("Acceleration gained when losing, determined by spline progress (0 = first, 1 = full lap behind)")]
		public AnimationCurve AccelerationByDistanceMultiplierCurve = AnimationCurve.Linear(0, 1, 1, 1);
		[Tooltip("Degrees per second")]
		public float PlayerRotationLerp = 5f;
		public float PlayerVelocityLerp = 2f;
		public float AccelerationLimit = 1f;
		public float BumpDuration = 2f;
		public float ImpactMagnitudeThreshold = 4f;
		public float ImpactForce = 15f;
		[Tooltip("Overwrite deceleration when stunned")]
		public float StunDecelecration = 0.5f;
		public float TorqueForce_Stun = 1000f;
		[Header("Player Impacts")]
		public bool StunByPush = false;
		public float AngleBumpRange = 90f;
		/// <summary>
		/// Has no initializer, so it is 0 unless the asset sets it.
		/// </summary>
		public float TorqueForce_Bump;

		// Button movement
		[Header("Button Movement")]
		[Tooltip("How fast your holding button increases when pressed - range (0,1)")]
		public float HoldMultiplier = 0.5f;
		[Tooltip("Curve that affects your acceleration dependant on your hold duration when pressed - range (0,1) (x-axis : 0 = started holding / 1 = held longest)  (y-axis : 0 = no acceleration / 1 = max acceleration)")]
		public AnimationCurve AccelerationCurve;
		[Tooltip("Curve that affects your deceleration dependant on current speed- range (0,1) (x-axis : 0 = no speed / 1 = full speed) (y-axis : 0 = deacceleration / 1 = deacceleration)")]
		public AnimationCurve DeaccelerationCurve;
		[Tooltip("Minimun speed you can reach")]
		public float MinSpeed = 0f;
		[Tooltip("Max speed you can reach")]
		public float MaxSpeed = 10f;
		[Tooltip("Max acceleration you can reach")]
		public float MaxAcceleration = 10f;
		[Tooltip("Curve that affects your direction you are going dependant on your speed - range (0,1) (0 = full assist, 1 = forward direction)")]
		public AnimationCurve AssistWeightCurve;
		[Tooltip("Minimum distance from center of circuit to start friction")]
		public float MinFrictionDistance = 6f;
		[Tooltip("Friction, value gets multiplied with speed")]
		public float FrictionMultiplier = .5f;
		[Tooltip("Wheelie transition upwards")]
		public float WheelieUpMultiplier = 2f;
		[Tooltip("Wheelie transition down")]
		public float WheelieDownMultiplier = 5f;

		// Camera
		[Header("Camera")]
		public float WaitUntilFoxHaveCameraFocusDelay = 0.42f;
		public float PlayerImpactShakeIntensity = 0.3f;
		public float PlayerImpactShakeDuration = 0.5f;
		public float CamerasTransitionDuration = 0.5f;

		#region Tutorial
		[Header("Tutorial")]
		[Tooltip("Time it takes to force players to next step")]
		public float TutorialForceTime = 60;

		[Tooltip("Initial camera transition time in seconds")]
		public float InitialCameraTransition = 8f;

		[Tooltip("Duration first control tutorial time in seconds")]
		public float DurationTutorialControl = 7f;

		[Tooltip("Duration first control tutorial time in seconds")]
		public float SecundaryControlDurationTime = 7f;

		[Tooltip("Duration first control tutorial time in seconds")]
		public float SecundaryControlHoldTime = 7f;

		[Tooltip("Delay after second tutorial finished time in seconds")]
		public float DelayAfterTutorial2 = 1f;

		[Tooltip("Duration first control tutorial time in seconds")]
		public float DurationTutorialControl3 = 5f;

		[Tooltip("Delay after second tutorial finished time in seconds")]
		public float DelayAfterTutorial3 = 0.5f;


		[Tooltip("Time after the first player reaches the first barrier to spawn remaining players(not used, as its your starter barrier)")]
		public float SnapTime_First;
		[Tooltip("Time after the first player reaches the second barrier to spawn remaining players")]
		public float SnapTime_Second = 6f;
		[Tooltip("Time after the first player reaches the third barrier to spawn remaining players")]
		public float SnapTime_Third = 10f;
		[Tooltip("Time after the first player reaches the last barrier to spawn remaining players")]
		public float SnapTime_Fourth = 15f;
		#endregion

		[Header("AI")]
		public float AIMinSpeed = 2f;
		public float AIRangeLimit = 0.5f;
	}
}
