using Frantics.Core;
using UnityEngine;

namespace Frantics.Ice
{
    /// <summary>
    /// Tunable rules for the ice mountain: when its tiers break, the intro and tutorial timings,
    /// the win countdowns of the last player standing (or the last stack), and the sabotages.
    /// </summary>
    [CreateAssetMenu(menuName = "Game rules/Ice")]
    public class IceRules : GameRules
    {
        private static IceRules m_CurrentRules;

        /// <summary>
        /// The first found context's rules are cached for good. The client context is used only
        /// when no server context exists, and it must exist in that case.
        /// </summary>
        public static IceRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    IceSceneContext sceneContext = FindObjectOfType<IceSceneContext>();
                    m_CurrentRules = (sceneContext == null
                        ? FindObjectOfType<IceClientSceneContext>().IceRules
                        : sceneContext.IceRules);
                }

                return m_CurrentRules;
            }
        }

        /// <summary>
        /// Entry 0 is the wait before the first tier breaks, entry n+1 the wait after tier n
        /// breaks. Neither list may be empty.
        /// </summary>
        [Header("Mountain")]
        public float[] GameMountainDestructionTimer = { 20f, 15f, 15f };
        public float[] TutorialMountainDestructionTimer = { 30f, 20f, 20f };

        [Header("Intro")]
        public float WaitWhileTrackingCoin = 2f;
        public float WaitToLoadMainCamera = 1f;

        [Header("Tutorial")]
        public float JumpTutorialPractice = 5f;
        public float WallBreakDelay = 1f;
        public float SecundaryControlHoldTime = 2f;

        /// <summary>
        /// Seconds the last player standing must stay on the mountain to win the round.
        /// </summary>
        [Header("Winning")]
        public int SoloWinCountdown = 3;
        /// <summary>
        /// Seconds the survivors must stay stacked as one tower to win the round together.
        /// </summary>
        public int StackWinCountdown = 5;
        public bool AllowStacking = true;

        [Header("Sabotage: bottle rocket")]
        public float SabotageBottleRocketLifeTime = 1.5f;
        public float SabotageBottleRocketSpeed = 12f;
        public float SabotageBottleRocketFuzzyAngle = 20f;
        public float SabotageBottleRocketFuzzyApplySpeed = 2f;
        public float SabotageBottleRocketIgnitionTime = 1f;
        public bool SabotageBottleRocketFuzzyMultiplied;
        public Vector3 SabotageBottleRocketOffset = new Vector3(0f, 0.5f, -0.3f);

        [Header("Sabotage: shrink ray")]
        public AnimationCurve ShrinkRayShrinkingCurve = AnimationCurve.Linear(0f, 1f, 1f, 0.5f);
        public AnimationCurve ShrinkRayUnshrinkingCurve = AnimationCurve.Linear(0f, 0.5f, 1f, 1f);
        public float ShrinkRayShrinkingSpeed = 2f;
        public float ShrinRayLifeTime = 5f;
    }
}
