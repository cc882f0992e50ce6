/*
 * ScriptableObject asset holding the tunable settings for rocket mode and the display definitions
 * for each part type. The static Instance property finds the rules once, through the server scene
 * context or else the client scene context, and caches them. Definitions are looked up by part
 * type through private helpers. GetDefintionFromPart and GetPartDefinitionsFromString use these
 * helpers; the second one parses the comma-separated "type:subtype" byte pairs that GetPartsString
 * produces. ApplyCustomGravity replaces Physics.gravity and restores the saved value.
 */
using Frantics.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Rocket
{
	// Define rules here for one level and spawner
	[CreateAssetMenu(menuName = "Game rules/Rocket")]
	public class RocketRules : GameRules
	{
		/// <summary>
		/// Shared display data; GetPartGiftName returns the localized DisplayName.
		/// </summary>
		[System.Serializable]
		public class PartDefinition
		{
			public string	DisplayName = string.Empty;
			public string	Description = string.Empty;
			public Sprite	UISprite;
		}

		[System.Serializable]
		public class FrameDefinition : PartDefinition
		{
			public RocketFrame.FrameType Type;
		}

		[System.Serializable]
		public class BoosterDefinition : PartDefinition
		{
			public RocketBooster.BoosterType Type;
			/// <summary>
			/// Read by GetImpulseFromBooster for the matching booster type.
			/// </summary>
			public float							ImpulseForceOnButtonPress = 5.0f;    
		}

		[System.Serializable]
		public class SpecialDefinition : PartDefinition
		{
			public RocketSpecial.SpecialType Type;
		}

		[System.Serializable]
		public class BoostItemDefinition : PartDefinition
		{
			public RocketBoostItem.BoostItemType Type;
		}

		[Header("Rocket Parts")]
		[Tooltip("First element in list will be DEFAULT vehicle part")]
		public List<RocketFrame.FrameType>	    AvailableFrames;
		[Tooltip("First element in list will be DEFAULT vehicle part")]
		public List<RocketBooster.BoosterType>	AvailableBoosters;
		[Tooltip("First element in list will be DEFAULT vehicle part")]
		public List<RocketSpecial.SpecialType>	AvailableSpecials;
		[Tooltip("First element in list will be DEFAULT vehicle part")]
		public List<RocketBoostItem.BoostItemType>  AvailableBoostItems;

		public int								FrameChanceFactor		= 1;
		public int								BoosterChanceFactor		= 1;
		public int								SpecialChanceFactor		= 1;
		public int								BoostItemChanceFactor	= 1;

		/// <summary>
		/// Lookups return the first definition whose Type matches, so later duplicates are ignored,
		/// and a type with no entry yields null.
		/// </summary>
		[SerializeField]
		private List<FrameDefinition>			m_FrameDefinitions;
		[SerializeField]
		private List<BoosterDefinition>			m_BoosterDefinitions;
		[SerializeField]
		private List<SpecialDefinition>			m_SpecialDefinitions;
		[SerializeField]
		private List<BoostItemDefinition>		m_BoostItemDefinitions;

        public bool                             MakeAllFramesDefault;
        public bool                             MakeAllBoostersDefault;

		/// <summary>
		/// A zero vector means no gravity has been saved yet, so restoring does nothing.
		/// </summary>
		private Vector3							m_DefaultGravity;

		/// <summary>
		/// Static, so the cached rules stay set across scenes and are looked up again only when the
		/// cache compares equal to null.
		/// </summary>
		private static RocketRules				m_CurrentRules = null;

		// Camera configurations
		[Header("Camera settings")]
		public float                            RaceCameraMaxDistanceForFullWeight      = 15.0f;
		public float                            RaceCameraRemovePlayerDistance          = 15.0f;
		public float                            RaceCameraDelayRemoveTracking           = 2.5f;
		public float							StartLineToRaceCamTransitionDuration	= 2.0f;
		public Vector2							RaceOffset;

		// Assemble configurations
		[Header("Assemble configurations")]
		public float							VehicleSpawnOverGroundHeight			= 1.2f;
		public float							DelayBetweenPartAppliedAndReturningAvatar = 1.0f;
		public float							AssembleDelayBetweenPoofAndReplacingPart = 0.2f;
		public float							NewPartZoomedOnDuration					= 0.5f;
		public float							AssembleSignStartSpeed					= 0.01f;
		public float							AssembleSignMaxSpeed					= 1.2f;
		public float							AssembleSignAcceleration				= 0.2f;
		public float							AvatarMoveDuration						= 0.6f;
		public float							AvatarMoveHeight						= 8.0f;
		public float							AssembleHookOpeningSpeed				= 2.0f;
		public float							AssebleFallingPartFallDistance			= 0.75f;
		public float							AssembleFallingPartStartSpeed			= 0.5f;
		public float							AssembleFallingPartMaxSpeed				= 1.0f;
		public float							AssembleFallingPartAcceleration			= 0.01f;
		/// <summary>
		/// The number of times the turn order must wrap back to the starting player before
		/// ActivateNextPlayerAssembleTurn reports that the race should start.
		/// </summary>
		public int								AssembleRoundsCount						= 1;

		// Rocket configurations
		[Header("Rocket configurations")]
		public float							RotationLerp						= 1.65f; // very saturated tilting
		[Range(0.0f,1.0f)] 
		public float							RealisticForceFrac					= 0.2f; // modifier for fake rotational forces
		public float							RotationInputThrusterScaling		= 0.75f;
		public float							FakeSideForcesScale					= 0.2f;
		public bool								ApplyImpulseOnButtonPress			= false;
		public float							DefaultImpulseForceOnButtonPress	= 5.0f;
		public bool								ChainBallUsesImpulse				= false;
		public float							ChainBallImpulseModifier			= 2.5f;
		[Tooltip("Affects how low/high velocities are translated into an impulse force. Set to 1 for linear slope.")]
		public float							ChainBallImpulseCurveSlope			= 0.5f;
		public float							PocketStarModifier					= 0.33f;
		public float							GliderForceup						= 15.0f;
		/// <summary>
		/// ApplyCustomGravity uses Vector3.up * Gravity, so a positive value points upward; 1.0
		/// gives (0, 1, 0).
		/// </summary>
		public float							Gravity								= 1.0f;
		
		// Game settings
		[Header("Game settings")]
		public float							VacuumStartHeight						= 23.84f;
		public float							VacuumEndHeight							= 33.84f;
		public float							VacuumMoveDuration						= 10.0f;
		public bool								DisableGenericAttractionForces			= false;
		public float							PlayAreaLimiterSpeed					= 0.8f;
		public float							StunDuration							= 2.0f;
		public float							InitialSecondaryCountdownDuration		= 10.0f;
		public float							MaxFrameRotation						= 60.0f;
		public int								FirstPlayerFinishedCountdownDuration	= 10;
		public Vector3							PlayerMaxBounceForce					= Vector3.one * 10.0f;
		public float							PlayerBounceLogValue					= 2.0f;
		public float							PlayerBounceModifier					= 10.0f;
		public float							PlayerBounceDuration					= 0.5f;
		public float							TorqueToLinearForceProportion			= 1.0f;
		public float							ActionButtonCooldown					= 0.5f;
		public float							FreezeRepetitionDelay					= 1.0f;
		public Vector3							StartRoundBoostForce					= new Vector3(1.0f, 0.5f, 0f);
		public float							DelayBetweenShowingStartLineWidgetsAndRoundIntro = 2.0f;

		//---------------------------- TUTORIAL ----------------------------//
		[Header("Tutorial")]
		public float							VacuumTutorialStartHeight				= -37.5f;
		public float							VacuumTutorialMidHeight					= 8.0f;
		public float							TutorialTransitionDuration				= 10.0f;
		/// <summary>
		/// The Range attribute limits the value shown in the inspector to at least 0.1.
		/// </summary>
		[Range(0.1F, float.MaxValue)]
		public float							AssembleTransitionDuration				= 2.0f;
		public float							ButtonPracticeTime						= 5.0f;
		public float							MovementPracticeTime					= 9.0f;
		public float							TutorialCameraTransitionTime			= 3.0f;
		public float							TutorialSkipDuration					= 20.0f;

		//-------------------------- STATIC METHODS ------------------------//
		public static RocketRules Instance
		{
			get
			{
				// Searches only active objects, and tries the server context first. If neither
				// context exists, reading RocketRules on null throws NullReferenceException.
				if (m_CurrentRules == null)
				{
					var serverScene = FindObjectOfType<RocketServerSceneContext>();
					m_CurrentRules = (serverScene == null ? FindObjectOfType<RocketClientSceneContext>().RocketRules : serverScene.RocketRules);
				}
				return m_CurrentRules;
			}
		}

		//------------------------ PUBLIC METHODS --------------------------//
		public void	ApplyCustomGravity(bool apply)
		{
			// Call with true once before calling with false. A second true call would save the
			// custom gravity as the default, and restoring would then bring back the custom value.
			if (apply)
			{
				m_DefaultGravity = Physics.gravity;
				Physics.gravity = Vector3.up * Gravity;
			}
			else if (m_DefaultGravity != default(Vector3))
			{
				Physics.gravity = m_DefaultGravity;
			}
		}
		
		private PartDefinition GetFrame(RocketFrame.FrameType type)
		{
			return m_FrameDefinitions.FirstOrDefault(x => x.Type == type);
		}

		private PartDefinition GetBooster(RocketBooster.BoosterType type)
		{
			return m_BoosterDefinitions.FirstOrDefault(x => x.Type == type);
		}

		private PartDefinition GetSpecial(RocketSpecial.SpecialType type)
		{
			return m_SpecialDefinitions.FirstOrDefault(x => x.Type == type);
		}

		private PartDefinition GetBoostItem(RocketBoostItem.BoostItemType type)
		{
			return m_BoostItemDefinitions.FirstOrDefault(x => x.Type == type);
		}

		/// <summary>
		/// Returns null when the part matches none of the four classes or when no definition exists
		/// for its type.
		/// </summary>
		public PartDefinition GetDefintionFromPart(IRocketPart part)
		{
			PartDefinition	info = null;

			if (part is RocketFrame)
			{
				info = GetFrame((part as RocketFrame).Type);
			}
			else if (part is RocketBooster)
			{
				info = GetBooster((part as RocketBooster).Type);
			}
			else if (part is RocketSpecial)
			{
				info = GetSpecial((part as RocketSpecial).Type);
			}
			else if (part is RocketBoostItem)
			{
				info = GetBoostItem((part as RocketBoostItem).Type);
			}

			return info;
		}

		/// <summary>
		/// Each part becomes its PartType byte, a colon and its subtype byte, with commas between
		/// parts. For example, parts with values (1, 3) and (2, 0) give "1:3,2:0", and an empty
		/// list gives an empty string. A part of another class gets nothing after the colon, which
		/// byte.Parse cannot read back.
		/// </summary>
		public string	GetPartsString(List<IRocketPart> parts)
		{
			string partsStr = string.Empty;

			for (int i = 0; i < parts.Count; i++)
			{
				var part = parts[i];
				partsStr += (byte)part.PartType + ":";
				if (part is RocketFrame)
				{
					partsStr += (byte)(part as RocketFrame).Type;
				}
				else if (part is RocketBooster)
				{
					partsStr += (byte)(part as RocketBooster).Type;
				}
				else if (part is RocketSpecial)
				{
					partsStr += (byte)(part as RocketSpecial).Type;
				}
				else if (part is RocketBoostItem)
				{
					partsStr += (byte)(part as RocketBoostItem).Type;
				}
				if (i != parts.Count - 1)
				{
					partsStr += ",";
				}
			}

			return partsStr;
		}

		public List<PartDefinition>	GetPartDefinitionsFromString(string partsStr)
		{
			List<PartDefinition> parts = new List<PartDefinition>();

			// An empty string splits into one empty entry, which fails the two-field check and
			// throws.
			var partStrs = partsStr.Split(',');
			foreach (var partStr in partStrs)
			{
				if (partsStr == null ||
				    partStr.Split(':').Length != 2)
				{
					throw new System.Exception("partsStr has error! - partsStr: " + partsStr);
				}

				// byte.Parse throws on text that is not a number or on values above 255.
				byte partType = byte.Parse(partStr.Split(':')[0]);
				byte partIdx = byte.Parse(partStr.Split(':')[1]);

				// An unknown type byte adds nothing, and a missing definition adds null, so the
				// result can be shorter than the input or contain nulls.
				switch ((RocketPartType)partType)
				{
					case RocketPartType.FRAME:
						parts.Add(GetFrame((RocketFrame.FrameType)partIdx));
						break;
					case RocketPartType.BOOSTER:
						parts.Add(GetBooster((RocketBooster.BoosterType)partIdx));
						break;
					case RocketPartType.SPECIAL:
						parts.Add(GetSpecial((RocketSpecial.SpecialType)partIdx));
						break;
					case RocketPartType.BOOST_ITEM:
						parts.Add(GetBoostItem((RocketBoostItem.BoostItemType)partIdx));
						break;
				}
			}

			return parts;
		}

		public string	GetPartGiftName(IRocketPart part, RocketPartPosition position)
		{
			PartDefinition partDef = GetDefintionFromPart(part);

			return GetPartGiftName(partDef, position);
		}

		public string	GetPartGiftName(PartDefinition partDef, RocketPartPosition position)
		{
			// A null partDef, as when GetDefintionFromPart finds no definition, throws
			// NullReferenceException here.
			return partDef.DisplayName.NapLocalized();
		}// GetPartGiftName

		public float	GetImpulseFromBooster(RocketBooster.BoosterType type)
		{
			// When several definitions share a type, the first one's impulse wins. With no match,
			// DefaultImpulseForceOnButtonPress (5.0 by default) is returned.
			var boosterDefs = m_BoosterDefinitions.Where(p => p.Type == type).ToList();

			if (boosterDefs.Count > 0)
			{
				return boosterDefs.First().ImpulseForceOnButtonPress;
			}

			return DefaultImpulseForceOnButtonPress;
		}
	} // class RocketRules
} //namespace Frantics.Rocket
