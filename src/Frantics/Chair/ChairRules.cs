/*
 * A ScriptableObject asset, created from the "Game rules/Chair" menu, that holds the chair mode's
 * tuning values. Gameplay code reads it through the static Instance, which takes the rules from
 * whichever scene context is present.
 */
using System;
using UnityEngine;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Chair
{
    [CreateAssetMenu(menuName = "Game rules/Chair")]
    public class ChairRules : GameRules
    {
        /// <summary>
        /// Read by ChairPlayerManager.StartNextRound. Default keeps a random order; the other two
        /// sort by crowns in round 1 and by points afterwards, lowest or highest first.
        /// </summary>
        public enum StartOrders
        {
            Default = 0,
            LeastPointsStartFirst = 1,
            MostPointsStartFirst = 2,
        }

        [Header("Gameplay")]

        public float ChairDeathHeight = -2f;

        public int CurrentTurnTimeout = 5;

        public float PlaceMineTimeout = 20;

        public StartOrders StartOrder = StartOrders.Default;

        public float MaxRandomAngleForJump = 30.0f;
        public float MaxRandomAngularVelocity = 30.0f;
        public float MaxSpeedForJump = 3.0f;
        public float ForwardJumpForceMin = 0.1f;
        public float ForwardJumpForceMax = 1;
        public float UpwardJumpForceMin = 0.05f;
        public float UpwardJumpForceMax = 0.1f;
        public float SpringChairUpwardJumpForceMin = 0.5f;
        public float SpringChairUpwardJumpForceMax = 1.0f;
        public float SpringChairJumpHeight = 5.0f;
        
        public float SpringChairForwardJumpMultiplier = 1.5f;
        public float JumpCooldownDuration = 0.5f;

        public float ShowPlaceMineHintDelay = 2.0f;


        /// <summary>
        /// Seconds StartNextTurnCR waits after the turn intro appears before the first player of
        /// the turn starts.
        /// </summary>
        public float TurnIntroWaitTime = 5;

        public float NotifierActiveTime = 3.0f;

        public bool ExtraShotsOnHit = false;
        public bool DisablePlayerOnHit = false;
        public bool PlayDizzyAnimationOnHit = true;
        public bool UsePlayerColorOnClock = true;
        public float PlayerJumpRotationSpeed = 1.0f;
        public float MaxSpeedForEdgeFlipping = 1.0f;
        public float PlayerNudgeOverEdgePower = 5.0f;



        [Header("AI")]

        public float AI_DistanceMultiplier = 0.05f;
        [Tooltip("Minimum distance AI needs to have in order to try and jump closer")]
        public float AI_JumpDistanceStart = 4.5f;
        [Tooltip("Minimum angle range AI needs to face in order to try and jump closer")]
        public float AI_JumpAngle = 0.5f;
        public Vector2 AI_JumpDistanceEndRange, AI_ForceRangeOffset, AI_ForceRange;

        [Header("Trampolines")]

        public Vector3 TrampolineForce = Vector3.up * 3;
        /// <summary>
        /// Seconds after a trampoline fires before it springs down and can trigger again.
        /// </summary>
        public float TrampolineCooldown = 5;

        public bool TrampolineUseSlowMo = true;
        [Range(0f, 1f)]
        public float TrampolineSlowMoDuration = 0.8f;
        [Range(0f, 1f)]
        public float TrampolineSlowMoFactor = 0.5f;


        [Header("Camera")]

        public float CameraInterpolationTime = 1;
        public AnimationCurve CameraInterpolationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public float AimCameraInterpolationTime = .5f;
        public AnimationCurve AimCameraInterpolationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [Tooltip("Factor describing where to place the focus point during aim. Range is [0;1], where 0 is player position and 1 is bull's eye position.")]
        public float AimCameraFocusPointFactor = 0.3f;

        public float EndCameraWaitTime = 5.0f;


        [Header("Text")]

        public string TurnTimeoutText = string.Empty;

        /// <summary>
        /// Format text with {0} for the 1-based turn number and {1} for the level's number of
        /// turns.
        /// </summary>
        public string TurnIntroText = "SHOT {0} of {1}";


        [Header("Audio")]

        public AnimationCurve WheelSoundSpeedToPitchCurve;

        public AnimationCurve WheelSoundSpeedToVolumeCurve;

        public AudioList.Sounds WheelRollingSoundId = AudioList.Sounds.CHAIR_CHAIRDRAG;

        public AudioList.Sounds HoverChairSoundId = AudioList.Sounds.CHAIR_CHAIRHOVER;

        [Header("Interrupt")]
        public float InterruptTimer = 2.0f;

        [Header("Tutorial")]
        public float SecundaryControlDurationTime = 7.0f;

        public float SecundaryControlHoldTime = 5.0f;

        public float JumpPracticeTime = 10.0f;

        /// <summary>
        /// Static cache shared by all accesses. Once set, the same rules are returned until the
        /// field is cleared, even if the scene context changes.
        /// </summary>
        static ChairRules m_CurrentRules = null;
        public static ChairRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    var context = FindObjectOfType<ChairSceneContext>();
                    // Prefers the server context's rules and falls back to the client context. One
                    // of the two contexts must be in the scene on first access.
                    m_CurrentRules = context == null ? FindObjectOfType<ChairClientSceneContext>().ChairRules : context.ChairRules;
                }
                return m_CurrentRules;
            }
        }
    }
}
