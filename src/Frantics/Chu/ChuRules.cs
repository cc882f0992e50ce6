/*
 * Holds the tuning values for the Chu mode as a ScriptableObject asset, grouped under inspector
 * headers for points, timings, intro, tutorial, movement, camera, end-of-round falling, collision,
 * visuals, tumbling, level, parachute, camera shake and items. Components read it through a scene
 * context's ChuRules property or through the static Instance. Instance looks the rules up from the
 * server scene context, or from the client one when no server context is found, and keeps them in
 * a static field.
 */
using Frantics.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Chu
{
    /// <summary>
    /// The asset menu entry creates new rule assets under Game rules/Chu; which one is used depends
    /// on the asset held by the scene context that Instance finds.
    /// </summary>
    [CreateAssetMenu(menuName = "Game rules/Chu")]
    public class ChuRules : GameRules
    {
        // Points
        [Header("Points")]
        public List<int> PointsForSafeLanding = new List<int>();

        // Timings
        [Header("Timings")]
        public float PlayerStartJumpDuration = 1.0f;
        public float PlayerTimedReleaseInterval = 1.0f;
        public float PlayerWantCoinDelay = 2.0f;
        public float StickyCooldownDuration = 0.5f;
        public float DelayAfterAllLanded = 2.8f;

        // Intro
        [Header("Intro")]
        public float DelayAfterWalkIn = 2.0f;
        public float WalkInDuration = 3.0f;
        public float WalkInOffset = 10.0f;

        // Tutorial
        [Header("Tutorial")]
        public bool SlowAtWarningSign = true;
        public float MovePracticeTime = 5.0f;
        public float DelaySlowDown = 1.0f;
        public float SecundaryControlDurationTime = 5.0f;
        public float SecundaryControlHoldTime = -1f;
        public float DelayAfterTutorialGround = 3.0f;

        // Player Movement
        [Header("Player Movement")]
        public float PlayerLocalYBound = 5;
        public float DelayStopFromPush = 2f;
        /// <summary>
        /// ChuSegmentWidthScaler places segment edges at plus and minus this value on local X when
        /// fewer than MinPlayersForWideLevel players are present.
        /// </summary>
        public float PlayerLocalXBound = 5;
        public float PlayerLocalYBoundWide = 10;
        /// <summary>
        /// ChuSegmentWidthScaler uses this instead of PlayerLocalXBound once the player count
        /// reaches MinPlayersForWideLevel, so with the defaults the edges move from x = ±5 to x =
        /// ±10.
        /// </summary>
        public float PlayerLocalXBoundWide = 10;
        public float PlayerAdditionalOffscreenTopBound = 3;
        public float PlayerAdditionalOffscreenLeftBound = 1.8f;
        public float PlayerAcceleration = 7.0f;
        public float PlayerFriction = 1.0f;
        public bool InvertYAxisControls = false;
        public float PushToCenterOnLandingForce = 4.5f;
        /// <summary>
        /// Screen offset given to the UIFollower of each pulling progress bar that ChuServerUI
        /// creates per player.
        /// </summary>
        public Vector2 RotaryOffset;

        // Camera
        [Header("Camera")]
        [Range(0, 1)]
        public float CameraClampPercentageXBound = 0.30f;

        // Frame Movement
        [Header("Frame Movement")]
        public float MovementFrameNormalSpeed = 3f;
        public float MovementFrameQuickSpeed = 3f;
        public float MovementFrameGroundHeight;

        // End Round Movement
        [Header("End Round Movement")]
        public float PullingChuteUpwardsAcceleration = 1.0f;
        public float PullingChuteDownwardsAcceleration = 3.0f;
        public float PulledChuteUpwardsAcceleration = 3.0f;
        public float PulledChuteDownwardsAcceleration = 1.0f;
        public float StartSafeLanding = 0.7f;
        public float PulledChuteSafeLandingDownwardsAcceleration = 10.0f;
        public float DeadUpwardsAcceleration = 1.0f;
        public float DeadDownwardsAcceleration = 5.0f;

        // Collision
        [Header("Collision")]
        public float PlayerMinimumCollisionVelocityThreshold = 1.0f;
        public float PlayerAdditionalImpactForceInitiator = 3.0f;
        public float PlayerAdditionalImpactForceVictim = 5.0f;
        public float PlayerImpactForceOnGround = 7.0f;
        public float PlayerYPositionOnGround = 0.32f;
        public Vector3 PlayerLocalRotationOnGround = new Vector3(0.0f, 180.0f, 0.0f);

        // Player Visual
        [Header("Player Visual")]
        [Tooltip("Default Min Meteor offset when speed is 0 - lerps with MeteorMaxOffset depending on meteor value")]
        public Vector3 MeteorMinOffset = new Vector3(0.0f, 0.15f, -0.15f);
        [Tooltip("Default Max Meteor offset when speed is 1 - lerps with MeteorMinOffset depending on meteor value")]
        public Vector3 MeteorMaxOffset = new Vector3(0.0f, -0.15f, -0.15f);
        [Tooltip("Meteor offset when rotating upwards")]
        public Vector3 MeteorPositiveXRotationOffset = new Vector3(0.0f, -0.25f, -0.3f);
        [Tooltip("Meteor offset when rotating downwards")]
        public Vector3 MeteorNegativeXRotationOffset = new Vector3(0.0f, -0.05f, -0.25f);
        [Tooltip("Meteor offset when rotating sideways depending on direction")]
        public Vector3 MeteorZRotationXOffset = new Vector3(0.35f, 0.0f, 0.0f);
        [Tooltip("Meteor offset when rotating sideways absolute value depending on up/down rotation")]
        public Vector3 MeteorZRotationZOffset = new Vector3(0.0f, 0.0f, -0.1f);
        public float PlayerVisualRotationMaxX = 20.0f;
        public float PlayerVisualRotationMaxY = 45f;
        public float PlayerVisualRotationMaxZ = 45f;
        public float PlayerWidth = 2f;

        // Tumbling
        [Header("Tumbling")]
        public float TumbleDurationMin = 1f;
        public float TumbleDurationMax = 3f;

        // Level
        [Header("Level")]
        public List<float> StartHeightsPerRound = new List<float>();
        public float SegmentHeight = 30f;
        public float MidEndSegmentHeightThreshold = 100f;
        /// <summary>
        /// Range only limits the inspector slider; values assigned from code are not clamped to
        /// 0..1.
        /// </summary>
        [Range(0, 1)]
        public float StartLoopSegmentPercentage = 0.5f;
        /// <summary>
        /// Compared with &gt;=, so with the default of 4 a four-player game already gets the wide
        /// bounds.
        /// </summary>
        public int MinPlayersForWideLevel = 4;
        public float ShowGroundWarningHeight = 0.2f;

        // Parachute
        [Header("Parachute")]
        public float DefaultChutePullDuration = 3.0f;
        /// <summary>
        /// DefaultChutePullDuration above sets the seconds shown on the clock-style pulling
        /// progress bar in ChuServerUI.ShowPullingProgressBar.
        /// </summary>
        public float QuickChutePullDuration = 1.0f;
        public float FastLandingHeight = 15.0f;

        // Camera shake
        [Header("Camera shake")]
        public float ShakePlayerLandedSafeDuration = 0.1f;
        public float ShakePlayerLandedSafeIntensity = 0.2f;
        public float ShakePlayerLandedUnsafeDuration = 0.3f;
        public float ShakePlayerLandedUnsafeIntensity = 0.3f;
        public float ShakePlayerCollisionDuration = 0.2f;
        public float ShakePlayerCollisionIntensity = 0.1f;
        
        // Items
        [Header("Items")]
        public float ItemMovementSpeed = 3.0f;
        public float CoinRepelHelmetVolume = 0.3f;
        public float QuickParachuteSpeed =1.5f;
    
        /// <summary>
        /// Only the Instance getter assigns this field, and as a static it is shared by every
        /// caller in the process.
        /// </summary>
        private static ChuRules m_CurrentRules = null;
        public static ChuRules Instance
        {
            get
            {
                // The scene search runs only while the cache is null, so after the first
                // successful lookup later reads return the stored asset without searching.
                if (m_CurrentRules == null)
                {
                    // The server scene context is tried first; its rules are its GameRules asset
                    // cast to ChuRules.
                    var sceneContext = GameObject.FindObjectOfType<ChuServerSceneContext>();
                    if (sceneContext != null)
                    {
                        m_CurrentRules = sceneContext.ChuRules;
                    }
                    else
                    {
                        // Reached only when no server scene context was found, so a client scene
                        // supplies the rules from its own context.
                        var clientSceneContext = GameObject.FindObjectOfType<ChuClientSceneContext>();
                        m_CurrentRules = clientSceneContext.ChuRules;
                    }
                }
                return m_CurrentRules;
            }
        }
    }
}
