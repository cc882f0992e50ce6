/*
 * Holds the tunable values for the Pass round, grouped by game flow, explosion, bomb timer,
 * falling, passing, throwing, sound, coins and tutorial, as a ScriptableObject asset. A static
 * Instance finds the rules through whichever Pass scene context is present and caches them.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Pass
{
    [CreateAssetMenu(menuName = "Game rules/Pass")]
    public class PassRules : GameRules
    {
        [Header("Game flow")]
        public int PlayerBombDifference = 2;
        /// <summary>
        /// Name of the transform socket, as a string; this asset does not resolve it.
        /// </summary>
        public string SocketName = "b_hand_r";
        public float DelayStart = 2.0f;
        public float DelayBeforeCelebration = 5.0f;
        public float DelayAfterCelebration = 5.0f;
        public float FoxTransitionDuration = 1.0f;
        public float DelayFoxTalk = 5.0f;
        public float PlayerFallDuration = 2.0f;

        [Header("Explosion")]
        public float ExplosionForceModifier = 10.0f;
        public float ExplosionUpwardsForceModifier = 2.0f;

        [Header("Bomb Timer")]
        public float BombExplosionTimerMin = 5.0f;
        public float BombExplosionTimerMax = 15.0f;
        /// <summary>
        /// Bomb timer limits in seconds. This asset only stores them; how they combine is decided
        /// by their readers.
        /// </summary>
        public float BombExplosionTimerMaxDecreaseOnPass = 5.0f;

        [Header("Bomb Falling")]
        public float FallDuration = 2.0f;

        [Header("Bomb Passing")]
        public Vector3 HandOffset = new Vector3(0.5f, 0.5f, 0.0f);
        public float AdjustmentTime = 0.5f;
        public float ThrowDuration = 2.0f;
        public float CatchForeSightTime = 0.5f;
        public float MaxHeight = 5.0f;
        /// <summary>
        /// X eases from 0 to 1 over normalised time 0 to 1. Y starts and ends at 0.
        /// </summary>
        public AnimationCurve X_AxisCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        public AnimationCurve Y_AxisCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 0f);

        [Header("Bomb Throw/Catch")]
        public float ThrowDelay = 0.5f;
        [Header("Bomb Sound")]
        public AnimationCurve[] SoundSpeedCurves;

        [Header("Coin")]
        public float CoinSpawnTimer = 2.0f;

        [Header("Tutorial")]
        public float TutorialLenght = 2.0f;
        public float TutorialAnimationHoldDuration = 5.0f;
        
        /// <summary>
        /// Static cache that outlives scene changes while the asset is alive. Unity's overloaded
        /// null check makes a destroyed asset trigger a new lookup.
        /// </summary>
        static PassRules m_CurrentRules = null;
        public static PassRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    var ctx = GameObject.FindObjectOfType<PassServerSceneContext>();
                    // The server context is preferred. When neither a server nor a client context
                    // exists, the fallback dereferences null and throws.
                    m_CurrentRules = ctx == null ? GameObject.FindObjectOfType<PassClientSceneContext>().PassRules : ctx.PassRules;
                }
                return m_CurrentRules;
            }
        }
    }
}
