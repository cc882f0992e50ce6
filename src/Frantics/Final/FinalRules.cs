/*
 * Holds the tuning values for the final level as a Unity asset that can be created from the asset
 * menu under Game rules/Final. The constructor writes starting numbers into the fields, and Unity
 * then loads any values saved in the asset over them. Other code reaches the active rules through
 * the static Instance property. Instance finds them on whichever scene context is loaded and
 * caches the result. Fields the constructor leaves out start as zero, false or their type's
 * default.
 */
using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.Core;
using UnityEngine;

namespace Frantics.Final {
  [System.Serializable]
  [CreateAssetMenu(menuName = "Game rules/Final")]
  public class FinalRules : GameRules {
    /// <summary>
    /// Values here are only starting defaults. Unity runs the constructor before it loads saved
    /// field data, so changing a number here affects new assets and fields missing from saved data,
    /// not values already stored in an asset.
    /// </summary>
    public FinalRules() {
      WalkIn_MoveSpeed = 1.5f;
      WalkIn_RotationSpeed = 250f;

      CrownDiffThreshold = 3;
      // Both auction lists start empty, so a new asset offers no skip-game auction items until
      // they are filled in.
      SkipGameAuctionItemsLowDiff = new List<BoostType>();
      SkipGameAuctionItemsHighDiff = new List<BoostType>();

      FoxVOAboutItemsDelay = new Vector2(5f, 8f);
      TutorialAuctionDuration = 9f;
      MovementPracticeTime = 5f;
      ButtonActionPracticeTime = 5f;

      CrownDelayResultBetweenPlayers = 2.5f;
      EliminationDelay = 0.5f;
      PlayerRespawnInvulnerabilityTime = 1f;
      WinSoundMinRandomDelay = 3f;
      WinSoundMaxRandomDelay = 12f;
      CelebrateWinnerOnPlatformDuration = 5f;

      AdditionalStunnedFrozenBumpForce = 5f;

      // PLAYERS
      PlayerSizeHorizontal = 0.5f;
      PlayerGroundParticlesVelocityThreshold = 8f;
      PlayerGroundHitParticles = ParticleList.ParticleSystems.PRT_IMP_ICE;
      RespawnHeightOffset = 5f;
      DeadDelay = 1.5f;
      DefaultStunDuration = 1f;

      CameraShakeExplosionDuration = 0.3f;
      CameraShakeExplosionStrength = 1f;

      CanJumpDistanceToGround = 1f;
      AirbreakVelocityMultiplier = 0.5f;
      JumpForce = 5f;
      JumpCooldownTime = 1f;
      MaxJumpVelocity = 1000f;

      AirBreakAddForceY = 3f;
      AirBrakeCooldown = 2f;

      ButtonPressBrakeCooldown = 2f;
      MustTouchGroundBetweenButtonPressBrakes = true;

      DeathRadius = 13f;
      GroundPartTimeToFall = 2f;
      EarthquakeGroundPartTimeToFall = 0.25f;

      // Seconds a target stays at its shrunk size before FinalShrinkModifier unshrinks it; Shrink
      // copies this into its countdown.
      ShrinRayLifeTime = 2f;
      // Progress added per second in both the shrinking and the unshrinking phase. At 1 each phase
      // lasts about one second; at 2, about half a second.
      ShrinkRayShrinkingSpeed = 1f;
      // EaseInOut(0, 1, 1, 0.5) maps progress 0 to scale 1 and progress 1 to scale 0.5, so a
      // shrunk target ends at half size. FinalShrinkModifier also reads the last key's value (0.5)
      // as the mass multiplier, so changing the curve's end changes both size and mass.
      ShrinkRayShrinkingCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0.5f);
      // After a completed shrink, progress restarts at 0, so this curve begins at 0.5, the
      // shrinking curve's last value. That way the size does not jump when unshrinking starts.
      ShrinkRayUnshrinkingCurve = AnimationCurve.EaseInOut(0f, 0.5f, 1f, 1f);

      // BIKE
      GunResetDuration = 2.5f;
      GunForceCoef = 5f;
      GunRange = 3f;

      // KING
      BaseballBatForcePower = 15f;
      BaseballBatVerticalFactor = 1f;

      // LOCK
      BombUpwardsCoef = 1f;
      BombLifeTime = 5f;
      BombRespawnDelay = 1f;

      BombExplosionRange = 2f;
      BombHeightExplosionRange = 2f;
      BombExplosionForce = 50000f;
      BombMakePhysicalDistance = 1f;
      EnableMegaIndicators = true;
      AmountMegaSphereCasts = 20;
      SphereCastRadius = 0.1f;
      MegaIndicatorY = -0.4f;

      BombIsThrown = true;
      BombThrownForce = 10f;
      BombThrownUpwardsModifier = 2f;

      // HOT
      HotWheelBouncinessCoef = 3f;

      // MRS. HEAVY
      m_DrivingAnimationSpeedMultiplier = 1f;
      EnableStomping = true;
      StompRange = 3f;
      StompUpwardsFactor = 0.5f;

      // JOG
      JogDashBumpForce = 10f;

      // PSYCHO
      LancePowerImpactForce = 30f;
      LanceImpactForce = 30f;
      KnockbackForce = 15f;
      PlayerCollisionMagnitudeThreshold = 10f;
      PlayerImpactShakeDuration = 0.5f;

      // FLAPPY
      JetDuration = 3f;
      JetForwardSpeedCoef = 0.1f;
      JetForwardForce = 100f;
      JetBackwardsForce = 20f;
      JetBackwardsAngle = 20f;
      JetBackwardsRange = 5f;
      JetBackwardsForceTimeStep = 0.1f;
      JetCooldown = 4f;
      JetRideHeight = 2f;

      JetPushRange = 1f;
      JetPushForce = 5f;

      // TRAPPY - MINE
      m_MineMaxSimultaneousAmount = 3;
      MineRandomHorForceAddition = 10f;
      MineDestroyTimeDelay = 0.2f;
      MineReplayTimeDelay = 5f;

      // BOUNCY
      BouncyMinYVelocityForGroundAnimation = 2.5f;
      BouncyDropSpeed = 33f;
      BouncyUpwardsDropForceLockDuration = 0.15f;
      BouncyMinimumBounceSpeed = 6.5f;    // Above this speed we're able to roll up the ball
      BouncyMaximumBounceSpeed = 13f;     // This is the max speed -> normalized of min and max speed + dropspeed
      BouncyStunnedOnHitDuration = 3f;    // How long we are stunned when hitting another Bouncy Player
      BouncyBumpForce = 6f;               // How hard we hit hit another player
      BouncyBumpMaxAngle = 6f;            // How much will momentum we affect the BounceDir for a bump
      BouncyRayLength = 3f;

      // ICE
      IceFreezeAngle = 90f;
      IceFreezeMaxDistance = 4f;
      IceGunResetDuration = 2f;

      FrozenDuration = 0.1f;
      FrozenSpeedMultiplier = 0.1f;
      FrozenJumpForceMultiplier = 0.1f;
      FrozenFrictionMultiplier = 0.1f;
      FrozenVeloctityMultiplier = 0.5f;

      // Chu
      DynamiteRespawnTime = 15f;
      DynamiteMaxSimultaneousAmount = 3;
      DynamiteLifeTime = 4f;

      ThrustFingerForce = 3f;
      ThrustFingerCooldown = 1f;
      ThrustFingerRange = 2f;

      // Chair
      ChairSpringCooldown = 2f;
      ChairSpringMaxAngle = 30f;
      ChairSpringForce = 10f;
    }

    /// <summary>
    /// Static cache shared by every caller, filled on the first read of Instance.
    /// </summary>
    private static FinalRules m_CurrentRules;
    public static FinalRules Instance {
      get {
        // Unity's overloaded null check also treats a destroyed object as null, so a destroyed
        // cached asset triggers a fresh lookup.
        if (m_CurrentRules == null) {
          // Prefers the server-side context and searches for FinalClientSceneContext only when
          // none exists. One of the two must be in the scene, or reading FinalRules from the
          // second lookup's result throws.
          FinalSceneContext sceneContext = FindObjectOfType<FinalSceneContext>();
          if (sceneContext == null)
            m_CurrentRules = FindObjectOfType<FinalClientSceneContext>().FinalRules;
          else
            m_CurrentRules = sceneContext.FinalRules;
        }
        return m_CurrentRules;
      }
    }

    [Header("Walk In")]
    public float WalkIn_MoveSpeed;
    public float WalkIn_RotationSpeed;

    [Header("Skip Game Auction")]
    [Tooltip("If the difference in crowns between 1st and 3rd player is equal too or higher than this number, we use the 'Skip Game Auction Items High Diff' list. Otherwise use the 'Skip Game Auction Items Low Diff'.")]
    public int CrownDiffThreshold;
    [Tooltip("If the difference in crowns between 1st and 3rd player is less than 'Crown Diff Threshold' we use these auction items.")]
    public List<BoostType> SkipGameAuctionItemsLowDiff;
    [Tooltip("If the difference in crowns between 1st and 3rd player is higher than or equal to 'Crown Diff Threshold' we use these auction items.")]
    public List<BoostType> SkipGameAuctionItemsHighDiff;

    /// <summary>
    /// LessSlippery starts false and DistanceToFrictionCurve gets no value from the constructor, so
    /// both come only from the asset.
    /// </summary>
    [Header("Slipperiness/Fun")]
    public bool LessSlippery;
    [Tooltip("Curve describing the relation between players' distance to center and the friction of their physics material.\nX-axis is units from center.\nY-axis is friction.")]
    public AnimationCurve DistanceToFrictionCurve;

    [Header("Tutorial")]
    public float TutorialAuctionDuration;
    /// <summary>
    /// Two delays in seconds packed into one Vector2, with x at 5 and y at 8 by default.
    /// </summary>
    public Vector2 FoxVOAboutItemsDelay;
    public float MovementPracticeTime;
    public float ButtonActionPracticeTime;

    /// <summary>
    /// The constructor sets none of the debug and test fields. The bools start false,
    /// DBG_BoostItems is not created here, and DBG_FinalGameMode starts at its enum's zero value.
    /// </summary>
    [Header("DEBUGGING & TESTING")]
    [Tooltip("Enabling this will skip the auction state and go straight to 'fight' mode, using the items specified in 'DBG Boost Items'.\nNOTE: This will always be false on PS4!")]
    public bool DBG_IsTestingBoostItems;
    public List<BoostType> DBG_BoostItems;
    [Tooltip("Enabling this will add a random amount of crowns to each player.\nNOTE: This will always be false on PS4!")]
    public bool DBG_AddRandomCrowns;
    [Tooltip("Enabling this will skip the tutorial part of the flow.\nNOTE: This will always be false on PS4!")]
    public bool DBG_SkipTutorialFlow;
    [Tooltip("Enabling this will override the auction item selection with the 'DBG Boost Items'. Will also be in effect on PS4.")]
    public bool TEST_OverrideAuctionItemSelection;
    [Tooltip("Enabling this overrides the current FinalGameMode")]
    public bool DBG_OverrideFinalMode;
    public GameSelection.FinalGameMode DBG_FinalGameMode;

    [Header("Crown Auction")]
    public float CrownDelayResultBetweenPlayers;

    [Header("Timings")]
    public float EliminationDelay;
    public float PlayerRespawnInvulnerabilityTime;
    public float WinSoundMinRandomDelay;
    public float WinSoundMaxRandomDelay;
    public float CelebrateWinnerOnPlatformDuration;

    [Header("Bumping")]
    public float AdditionalStunnedFrozenBumpForce;

    [Header("Player")]
    public float PlayerSizeHorizontal;
    public float PlayerGroundParticlesVelocityThreshold;
    public ParticleList.ParticleSystems PlayerGroundHitParticles;
    /// <summary>
    /// Neither crown count is set by the constructor, so both start at 0 unless the asset stores a
    /// value.
    /// </summary>
    public int CrownsGivenIfNoneHad;
    public int CrownsAddedToEachPlayer;
    public float RespawnHeightOffset;
    public float DeadDelay;
    public float DefaultStunDuration;

    [Header("Camera")]
    public float CameraShakeExplosionDuration;
    public float CameraShakeExplosionStrength;

    [Header("Jumping")]
    [Tooltip("When below this distance player can jump")]
    public float CanJumpDistanceToGround;
    public float AirbreakVelocityMultiplier;
    public float JumpForce;
    public float JumpCooldownTime;
    public float MaxJumpVelocity;

    public float AirBreakAddForceY;
    public float AirBrakeCooldown;

    [Header("Button Press Braking")]
    public float ButtonPressBrakeCooldown;
    public bool MustTouchGroundBetweenButtonPressBrakes;

    [Header("Arena")]
    public float DeathRadius;
    public float GroundPartTimeToFall;
    public float EarthquakeGroundPartTimeToFall;
    /// <summary>
    /// Hidden from the inspector but still public and serialized, so these four can't be tuned in
    /// the editor UI. New assets get the constructor defaults.
    /// </summary>
    [HideInInspector] public float ShrinRayLifeTime;
    [HideInInspector] public float ShrinkRayShrinkingSpeed;
    [HideInInspector] public AnimationCurve ShrinkRayShrinkingCurve;
    [HideInInspector] public AnimationCurve ShrinkRayUnshrinkingCurve;

    [Header("Bike - Gun")]
    public float GunResetDuration;
    public float GunForceCoef;
    public float GunRange;
    /// <summary>
    /// GunRangeDiminish has no constructor default, unlike the three gun values above it.
    /// </summary>
    public AnimationCurve GunRangeDiminish;

    [Header("King - Baseball Bat")]
    public float BaseballBatForcePower;
    public float BaseballBatVerticalFactor;

    [Header("Lock - Bombs")]
    public float BombUpwardsCoef;
    [Tooltip("How many seconds it will take before the bomb explodes after being deployed.")]
    public float BombLifeTime;
    [Tooltip("The amount of seconds it will take before the bomb is returned to the player after exploding.")]
    public float BombRespawnDelay;
    [Tooltip("The default explosion range of bombs.")]
    public float BombExplosionRange;
    [Tooltip("The default height explosion range of bombs - using capsule")]
    public float BombHeightExplosionRange;
    [Tooltip("The physical force applied to rigidbodies when bombs explode.")]
    public float BombExplosionForce;
    [Tooltip("How far away the player needs to be from the bomb before it's made physical after deploying it.")]
    public float BombMakePhysicalDistance;
    [Tooltip("The radius of the sphere used in sphere casting when doing death check.")]
    public bool BombExplodesOnImpactWithBomb;
    public bool EnableMegaIndicators;
    public int AmountMegaSphereCasts;
    public float SphereCastRadius;
    public float MegaIndicatorY;
    /// <summary>
    /// MegaIndicatorSphereCastY is the one mega indicator value the constructor leaves at 0.
    /// </summary>
    public float MegaIndicatorSphereCastY;
    [Tooltip("Check if you want the bomb to be thrown instead of placed on the floor")]
    public bool BombIsThrown;
    public float BombThrownForce;
    public float BombThrownUpwardsModifier;

    [Header("Hot - Pneu")]
    public float HotWheelBouncinessCoef;

    [Header("Heavy - Skates")]
    public FP_Heavy_Skates.Skates m_StandardSkates;
    public float m_DrivingAnimationSpeedMultiplier;
    public bool  EnableStomping;
    public float StompRange;
    /// <summary>
    /// StompForce, StompCooldownTime and StompDelay are not set by the constructor and start at 0,
    /// and StompAffectsPlayers starts false.
    /// </summary>
    public float StompForce;
    public float StompCooldownTime;
    [Tooltip("How much of the stomp force should be applied upwards. 0 means no upwards force and 1 means equal amount of force upwards and horizontal.")]
    public float StompUpwardsFactor;
    [Tooltip("How many seconds after pressing the button should the actual stomp happen. Use this to match the stomp with the animation.")]
    public float StompDelay;
    public bool StompAffectsPlayers;

    [Header("Jog - Dash")]
    public float JogDashBumpForce;

    [Header("Psycho - Lance")]
    public float LancePowerImpactForce;
    public float LanceImpactForce;
    public float KnockbackForce;
    public float PlayerCollisionMagnitudeThreshold;
    public float PlayerImpactShakeDuration;
    /// <summary>
    /// The three lance power move values have no constructor defaults and start at 0.
    /// </summary>
    public float LancePowerMoveRotationSpeed;
    public float LancePowerMoveDuration;
    public float LancePowerMoveCooldown;

    [Header("Flappy - Jetpack")]
    public float JetDuration;
    public float JetForwardSpeedCoef;
    public float JetForwardForce;
    public float JetBackwardsForce;
    public float JetBackwardsAngle;
    public float JetBackwardsRange;
    public float JetBackwardsForceTimeStep;
    public float JetCooldown;
    public float JetRideHeight;
    public float JetPushRange;
    public float JetPushForce;
    /// <summary>
    /// JetRangeDiminish is the only jetpack field the constructor leaves unset.
    /// </summary>
    public AnimationCurve JetRangeDiminish;

    [Header("Trappy - Mine")]
    public int m_MineMaxSimultaneousAmount;
    /// <summary>
    /// MineParticlesHit, MineExplosionForce and the two mine force multipliers get no constructor
    /// value. They keep their zero defaults unless set in the asset.
    /// </summary>
    public ParticleList.ParticleSystems MineParticlesHit;
    public float MineExplosionForce;
    public float MineRandomHorForceAddition;
    public float MineHorForceMultiplier;
    public float MineVerForceMultiplier;
    public float MineDestroyTimeDelay;
    public float MineReplayTimeDelay;

    [Header("Bouncy - Bouncy Ball")]
    public float BouncyMinYVelocityForGroundAnimation;
    public float BouncyDropSpeed;
    public float BouncyUpwardsDropForceLockDuration;
    public float BouncyMinimumBounceSpeed;
    public float BouncyMaximumBounceSpeed;
    public float BouncyStunnedOnHitDuration;
    public float BouncyBumpForce;
    public float BouncyBumpMaxAngle;
    public float BouncyRayLength;

    [Header("Ice - Freeze Ray")]
    public float IceFreezeAngle;
    public float IceFreezeMaxDistance;
    public float IceGunResetDuration;

    public float FrozenDuration;
    public float FrozenSpeedMultiplier;
    public float FrozenJumpForceMultiplier;
    public float FrozenFrictionMultiplier;
    public float FrozenVeloctityMultiplier;

    [Header("Chu - Dynamite")]
    public float DynamiteRespawnTime;
    public int DynamiteMaxSimultaneousAmount;
    /// <summary>
    /// DynamiteParticlesHit, DynamiteExplosionForce and both dynamite force multipliers are not set
    /// by the constructor and start at their zero defaults.
    /// </summary>
    public ParticleList.ParticleSystems DynamiteParticlesHit;
    public float DynamiteExplosionForce;
    public float DynamiteLifeTime;
    public float DynamiteHorForceMultiplier;
    public float DynamiteVerForceMultiplier;

    [Header("Thrust - Finger")]
    public float ThrustFingerForce;
    public float ThrustFingerCooldown;
    public float ThrustFingerRange;

    [Header("Chair - Chair Spring Trap")]
    public float ChairSpringCooldown;
    public float ChairSpringMaxAngle;
    public float ChairSpringForce;
  }
}
