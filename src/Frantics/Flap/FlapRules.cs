/*
 * Holds the tunable values for the Flap minigame as an asset created from the editor menu, with
 * nested groups for path following, death boxes and tutorial overrides. Gameplay code reads it
 * through the static Instance, which looks for the rules on the server scene context, falls back
 * to the client one, and caches the result. GetActivePathFollowSettings and
 * GetActiveDeathBoxesSettings use one tutorial flag to choose between the tutorial copy and the
 * normal one, so callers don't branch on tutorial mode themselves.
 */
using UnityEngine;

namespace Frantics.Flap
{
	[CreateAssetMenu(menuName = "Game rules/Flap")]
	public class FlapRules : Frantics.Core.GameRules
	{
		/// <summary>
		/// Serializable so the group is edited inline wherever it is a field; the main rules and
		/// the tutorial overrides each hold their own instance.
		/// </summary>
		[System.Serializable]
		public class PathFollowSettings
		{
			public float	PathFollowDefaultSpeed 	= 1.1f;
			public float	PathFollowFastSpeed		= 3f;
			public float	PathFollowSpeedChangeFactor = 1f;
			public ViewportBuffer PathPushViewportBuffer;
        }

		[System.Serializable]
		public class DeathBoxesSettings
		{
			public bool			DisableDeathBoxes 		= false;            
			[Tooltip("How fast the boxes will move to their updated position. Higher values means faster movement.")]
			public float 		BoxesLerpSpeed = 1.0f;

			public ViewportBuffer BlockBoxViewportBuffer;
			public ViewportBuffer DeathBoxViewportBuffer;
			public ViewportBuffer WarningViewportBuffer;

			public bool ShowWarningZoneDebugGraphics;

			/// <summary>
			/// Range only limits the inspector slider; a value set from code is not clamped.
			/// </summary>
			[Tooltip("The amount of boxes that'll block the player. Remaining boxes will kill the player. Value is in the range [0;4], since there's always four boxes (left, right, top, bottom).")]
			[Range(0,4)] public int BlockBoxCount;            			           

			[Tooltip("If this is enabled, death boxes will not be dynamically controlled, but rather be controlled by which checkboxes are ticked below.")]
			public bool			UseSpecificDeathBoxes				= false;
			[Tooltip("Always have a death box at the left of the screen.")]
			public bool			UseLeftDeathBox						= false;
			[Tooltip("Always have a death box at the right of the screen.")]
			public bool			UseRightDeathBox					= false;
			[Tooltip("Always have a death box at the top of the screen.")]
			public bool			UseTopDeathBox						= false;
			[Tooltip("Always have a death box at the bottom of the screen.")]
			public bool			UseBottomDeathBox					= false;
		}

		/// <summary>
		/// A struct whose fields are class references, so a copy of it still points at the same
		/// settings objects.
		/// </summary>
		[System.Serializable]
		public struct TutorialSettings
		{
			public PathFollowSettings	PathFollow;
			public DeathBoxesSettings	DeathBoxes;
		}

		[Header("General")]
		public bool CountdownWhenFirstPlayerLands;
		public int CountdownDuration;
		/// <summary>
		/// Wait before the round results when someone finished; when nobody finished,
		/// FlapPlayerManager waits a fixed 0.5 s instead.
		/// </summary>
		public float DelayBeforeShowingRoundResults 		= 3f;
		/// <summary>
		/// Confetti played at the finish platform, or above the camera, when a round ends.
		/// </summary>
		public ParticleList.ParticleSystems GoalParticleEffect = ParticleList.ParticleSystems.PRT_VOL_CONFETTI_A;
		public float FlyToGoalTime							= 2.0f;
		public float InitialDelayBeforeMovingCamera			= 2.0f;

		[Header("Player")]
		public int StartingLifes							= 3;
		/// <summary>
		/// Lives lost by a player still flying when the countdown runs out, applied as one LoseLife
		/// call per point.
		/// </summary>
		public int UnfinishedHeartPenalty					= 1;
		/// <summary>
		/// HeartsUIOffsetEndOfRound is the offset used to show penalized players' hearts when the
		/// countdown ends.
		/// </summary>
		public Vector2 HeartsUIOffsetEndOfRound, HeartsUIOffsetRight, HeartsUIOffsetLeft, HeartsUIOffsetTop, HeartsUIOffsetBottom;

		[Header("Player Physics")]
		[Tooltip("Impulse force on a 'flap'")]
		public float PlayerBurstForce						= 5.0f;

		[Tooltip("Used when player is grounded")]
		public float PlayerWalkingForce						= 5.0f;
		public float PlayerMass								= 1.0f;
		public float PlayerDrag;
		[Tooltip("It is upward facing constant force to outset gravity")]
		public float PlayerAntiGravity;
		public float PlayerContinuousBurstForce;
		[Tooltip("How fast player rotates")]
		[Range(1f, 1000f)]
		public float PlayerRotationLerp						= 10f;
		public float PlayerMaxRotationAngle					= 45f;
		public float PlayerHorizontalFlyingForce			= 10.0f;
		public Vector3 PlayerMaxVelocity					= Vector3.one * 100f;		

		[Header("Player Animation")]
		public float MinAdditiveFlyingAnimationInterval = 1.0f;
		public float MaxAdditiveFlyingAnimationInterval = 2.0f;
		public string[] AdditiveFlyingAnimationTriggers;		

		[Header("Player Other")]
		public float PlayerRespawnInvulnerabilityTime		= 1.0f;
		public int	PlayerInvulnerabilityBlinkFrequency		= 5;		
		/// <summary>
		/// Seconds between a player losing a non-final life and being queued for respawn. This
		/// differs from RespawnDelay, which its tooltip ties to the egg animation.
		/// </summary>
		public float PlayerRespawnDelay						= 2.0f;
		public float PlayerPanicAudioInterval				= 1.0f;

		public AudioList.Sounds PlayerDeathEnvironmentSound;
		public AudioList.Sounds PlayerDeathAnimalSound;
		public float AutomatedBurstSoundInterval			= 0.3f;

		[Header("Player Death")]
		public LansaRex.CameraSystem.CameraShakeModuleSettings	Shake;
		public float			DeathSlowMoDuration				= 2.0f;
		public float			DeathSlowMoTimeScale			= 0.01f;

		[Header("Player Stun")]
		public float			PlayerStunDuration				= 0.5f;

		[Header("Path Follow")]
		public PathFollowSettings PathFollow;

		[Header("Gyro dead zone angles")]
		[SerializeField] public float MinGyroAngle = 5;
		[SerializeField] public float MaxGyroAngleYPos = 30;
		[SerializeField] public float MaxGyroAngleYNeg = 30;
		[SerializeField] public float MaxGyroAngleXPos = 30;
		[SerializeField] public float MaxGyroAngleXNeg = 30;

		[Header("Death Boxes")]
		public DeathBoxesSettings DeathBoxes;

		[Header("Respawners")]
		public ViewportBuffer ActiveRespawnersViewportBuffer;
		[Tooltip("How long into the 'Open Egg' animation should the player actually respawn (in seconds)")]
		public float RespawnDelay						= 0.1f;      
		[Tooltip("The impulse applied to the respawning player after he emerges from the egg.")]
		public float SpawnPlayerImpulse					= 10f;
		[Tooltip("Any player within this range of the respawn point will be pushed away, in order to make room for the new spawning player.")]
		public float SpawnPushOtherPlayersRange = 5.0f;
		[Tooltip("The impulse applied to any player within above range of the spawn point.")]
		public float SpawnOtherPlayersImpulse = 5.0f;

		[Header("Sabotages")]
		public float BottleRocketSpeedBoost;
		public float BottleRocketDuration;
		public LayerMask BottleRocketBlockerLayer;

		[Header("Tutorial")]
		public TutorialSettings TutorialSpecificSettings;
		public float MovementPracticeTime = 2.0f;
		public float ButtonPracticeTime = 8.0f;
		public float SecundaryControlDurationTime = 5f;
		public float SecundaryControlHoldTime = 1f;

		
		/// <summary>
		/// Cached once found; nothing here clears it, so later reads return the same rules.
		/// </summary>
		private static FlapRules m_CurrentRules;

		public static FlapRules	Instance
		{
			get
			{
				if(m_CurrentRules == null)
				{
					// The server context is tried first; only when none is in the scene are the
					// client context's rules used.
					FlapSceneContext flapSceneContext = GameObject.FindObjectOfType<FlapSceneContext>();
					m_CurrentRules = (flapSceneContext == null) ? GameObject.FindObjectOfType<FlapClientSceneContext>().FlapRules
																: flapSceneContext.FlapRules;
				}
				return m_CurrentRules;
			}
		}

		/// <summary>
		/// Returns the tutorial override when tutorial is true, otherwise the main settings. Either
		/// way the result is the stored object itself, not a copy.
		/// </summary>
		public PathFollowSettings GetActivePathFollowSettings(bool tutorial)
		{
			if(tutorial)
			{
				return TutorialSpecificSettings.PathFollow;
			}
			return PathFollow;                        
		}

		public DeathBoxesSettings GetActiveDeathBoxesSettings(bool tutorial)
		{
			if(tutorial)
			{
				return TutorialSpecificSettings.DeathBoxes;
			}
			return DeathBoxes;
		}
	}
}
