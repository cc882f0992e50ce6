/*
 * Tuning values for Jog, stored as an asset created from the "Game rules/Jog" menu and read
 * through the static Instance. Instance looks up the rules from the server JogSceneContext and
 * falls back to JogClientSceneContext. The result is cached in a static field, so later reads skip
 * the scene search. The fields hold defaults that the asset can override. They cover gameplay
 * waits, lives, movement speed curves, slow motion, camera shake, trampolines, sabotage, the
 * tutorial and debug switches.
 */
using System;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    [CreateAssetMenu(menuName = "Game rules/Jog")]
    public class JogRules : GameRules
    {
        /// <summary>
        /// Used by Debug_ShowLane and Debug_ShowObject.
        /// </summary>
        public enum ShowDebugOptions
        {
            None,
            Wireframe,
            Solid
        }

        private static JogRules m_CurrentRules;
        public static JogRules Instance
        {
            get
            {
                // The cache is refreshed only when the stored reference compares null. If neither
                // context exists, the fallback lookup throws.
                if (m_CurrentRules == null)
                {
                    JogSceneContext sceneContext = FindObjectOfType<JogSceneContext>();
                    m_CurrentRules = (sceneContext == null
                        ? FindObjectOfType<JogClientSceneContext>().JogRules
                        : sceneContext.JogRules);
                }

                return m_CurrentRules;
            }
        }
        
        [Header("Gameplay")]

        public float WaitAtFinishlineUntilEndOfRound = 4f;
        public float TimeToStopAtFinishline = 1f;

        public float WaitAtAllDied = 1f;
        public float TimeToStopAtDeath = 0.1f;

        public float FoxIntroWait = 4f;
        public float IntroCountdownWait = 1f;

        [Header("Player")]

        public int NumLives = 3;

        public bool RigidStacks = true;

        /// <summary>
        /// Passed to the grid move when a player swipes down.
        /// </summary>
        public bool JumpDownEnabled = true;

        public float VisualLerpRate = 4f;

        public int PlayerInvulnerabilityBlinkFrequency = 2;
        public float PlayerLostLifeBlinkFrequency = 4f;
        public float PlayerLostLifeImmuneDuration = 2f;

        public float LivesDisplayTime = 1f;

        public float EndDefaultOffset = .1f;

        public Vector3 SabotageBottleRocketOffset;

        [Header("Speed")]
        public float StartMovementSpeed = 10f;
        public float MaxMovementSpeed = 30f;
        public float TimeToMaxSpeed = 30f;
        public AnimationCurve SpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public AnimationCurve StopSpeedCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

        [Header("SlowMo")]
        [Range(0, 1)]
        public float BridgeSlowMoTimeScale = 0.1f;
        public float BridgeSlowMoDuration = 5f;
        [Range(0, 1)]
        public float DeathSlowMoTimeScale = 0.2f;
        public float DeathSlowMoDuration = 2.5f;
        public float DeathCameraFOV = 30f;

        [Header("Camera")]
        public float CameraFoxTransitionTime = 1f;
        public AnimationCurve CameraFoxCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        [Header("Camera shake")]
        public float BumpShakeIntensity = .1f;
        public float BumpShakeDuration = .3f;
        public float LandShakeIntensity = .05f;
        public float LandShakeDuration = .2f;
        public float DeathShakeIntensity = .5f;
        public float DeathShakeDuration = 1f;

        [Header("Trampolines")]
        [Range(0, 1)]
        public float TrampolineSlowMoDuration = .8f;
        [Range(0, 1)]
        public float TrampolineSlowMoFactor = .5f;
        /// <summary>
        /// The number of rows a trampoline lifts a player.
        /// </summary>
        public int TrampolineHeightLow = 3;

        [Header("Sabotage")]
        public int SabotageBottleRocketHeight = 4;
        public float SabotageBottleRocketIgnitionTime = 2f;
        public float SabotageBottleRocketLifeTime = 2f;
        [Range(0, 1)]
        public float SabotageTutorialSlowMoTimeScale = 0.0001f;
        public string SabotageTutorialAnimationId = string.Empty;
        public float SabotageTutorialAnimationWait = 4f;

        [Header("Tutorial")]
        public float TutorialMoveHoldDuration = 4f;
        public float TutorialJumpHoldDuration = 4f;

        [Header("Debug")]
        public bool Debug_UseDebugLevelList = false;
        public bool Debug_SimulatePlayers = false;
        [Range(0f, 10f)]
        public float Debug_SimulatePlayersSwipeDelay = 0.1f;
        public bool Debug_InvinciblePlayers = false;

        public ShowDebugOptions Debug_ShowLane = ShowDebugOptions.None;
        public ShowDebugOptions Debug_ShowObject = ShowDebugOptions.None;

        public float MinimumDistanceFromFinish = 5f;
    }
}
