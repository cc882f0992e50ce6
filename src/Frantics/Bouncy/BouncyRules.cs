/*
 * Holds Bouncy's tunable values as a ScriptableObject asset, with Instance giving global access to
 * the rules of the running scene. Instance looks for the server scene context first and falls back
 * to the client scene context. It then caches the result in a static field shared by every caller.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Bouncy {
    [CreateAssetMenu(menuName = "Game rules/Bouncy")]
    public class BouncyRules : GameRules
    {
        private static BouncyRules m_CurrentRules;
        public static BouncyRules Instance {
            get {
                // Unity's null check reruns the search once the cached object has been destroyed.
                if (m_CurrentRules == null)
                {
                    BouncySceneContext bouncySceneContext = FindObjectOfType<BouncySceneContext>();
                    m_CurrentRules = bouncySceneContext == null ? 
                        FindObjectOfType<BouncyClientSceneContext>().BouncyRules : 
                        bouncySceneContext.BouncyRules;
                }
                return m_CurrentRules;
            }
        }

        [Header("Bouncy Configuration")]
        public int RoundEndTimeDelay = 1;

        public bool PlayerAutoDrop = true;
        public bool TrackPickups = true;
        public float DynamiteCooldownDuration = .5f;
        public float FloorIndicatorScale = 2.5f;
        public float MinYVelocityForGroundAnimation = 1f;
        public float GrabberClawYPosOffset = 1.0f;

        [Header("Spikes")]
        public float SpikeDelay = .2f;

        [Header("Sabotage effects")]
        public float FrozenVeloctityMultiplier = .1f;

        [Header("Tutorial")]
        public float MovePracticeTime = .5f;
        public float SecundaryControlDurationTime = 5f;
        public float SecundaryControlHoldTime = 1f;
        public float JumpPracticeTime = 10f;
        public float StunPracticeTime = 10f;
        public float TutorialHitBlinkDuration = 2f;
        public float BoardTutorialDelay = 4f;
        public float BoardHintDuration = 4f;
        public float DynamiteTutorialDuration = 5f;
    }
}
