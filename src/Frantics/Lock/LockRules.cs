/*
 * Rules asset for Lock, created from the Game rules/Lock menu entry. It holds the scoring and
 * countdown rules, camera timing, bomb spawn curves, player bomb handling, bomb configurations,
 * explosion reactions, bottle rocket, animation, sound, client vibration, tutorial timings and
 * sabotage multipliers. Instance finds the rules through the active scene context and caches them
 * statically.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Lock
{
    [CreateAssetMenu(menuName = "Game rules/Lock")]
    public class LockRules : GameRules
    {
        /// <summary>
        /// Static cache behind Instance. Unity's overloaded == treats a destroyed object as null,
        /// so the getter searches again in that case; otherwise the first rules found stay in use.
        /// </summary>
        private static LockRules m_CurrentRules = null;

        /// <summary>
        /// LockPlayerManager adds this amount per scoring player through OnPlayerGainedPointsEvent
        /// on each round-ending path that awards points.
        /// </summary>
        [Header("Game")]
        public int PointsForSurviving = 1;
        [Tooltip("Should there be a countdown when there's only one player left alive? If the player survives throughout this countdown, he/she will win the round.")]
        public bool CountdownWhenOnePlayerLeftAlive = true;
        [Tooltip("The duration of the countdown when there's only one player left alive.")]
        public int FinalCountdownDuration = 2;

        [Header("Camera")]
        public float CameraTransitionTime = 2f;        

        [Tooltip("If enabled, players will throw bombs when pressing the action button.\nIf disabled they will place bomb underneath them.")]
        public bool PlayersThrowBombs;
        /// <summary>
        /// The minimum and maximum curves are separate assets; nothing here keeps the minimum at or
        /// below the maximum for a given time.
        /// </summary>
        [Tooltip("Curve describing the minimum bomb spawning interval in relation to time passed in round.\nx-axis is seconds passed in current round.\ny-axis is minimum interval between bombs spawning in seconds.")]
        public AnimationCurve m_BombSpawnMinIntervalCurve;
        [Tooltip("Curve describing the maximum bomb spawning interval in relation to time passed in round.\nx-axis is seconds passed in current round.\ny-axis is maximum interval between bombs spawning in seconds.")]
        public AnimationCurve m_BombSpawnMaxIntervalCurve;
        [Header("Player")]
        public int MaxBombCount = 5;
        public Vector3 BombStackSpacing = new Vector3(0f, 1f, 0f);
        public float BombDeployCooldown = .5f;
        public float BombKickForce = 650f;
        public float BombThrowForce = 300f;
        public float DeathForceMultiplier = 2f;
        public float DeathSlowMoDuration = 2f;
        public float DeathSlowMoTimeScale = .2f;
        public float PickupSameBombDelay = 1f;
        public float MaxAllowedDistanceFromCenter = 6f;
        public float PlayerVulnerableRange = 0.5f;
        
        [Header("Bomb Configurations")]
        public LockBombConfiguration[] BombConfigurations;

        [Header("General Bomb Rules")]
        [Tooltip("What happens to unarmed bombs when they are hit by an explosion?")]
        public BombExplosionReactions m_UnarmedBombReaction;
        [Tooltip("What happens to armed bombs when they are hit by an explosion?")]
        public BombExplosionReactions m_ArmedBombReaction;
        [Tooltip("Delay before exploding any bomb that was hit by another bomb explosion. Only applies if any of the above bomb reactions are set to 'EXPLODE'.")]
        public float BombExplosionDelay;
        [Tooltip("The height that the bombs need to be below, before they can explode. This is to prevent bombs exploding before they enter screen space.")]
        public float BombMaxExplosionHeight;

        [Header("Bottle Rocket")]
        public float InitialBottleRocketImpulse;
        public float BottleRocketSpeed;
        public float BottleRocketDuration;

        public static LockRules Instance
        {
            get
            {
                // Lookup order is the cache, then the first active LockSceneContext's rules, and
                // only when that is absent the LockClientSceneContext's. If neither exists,
                // reading LockRules on the null result throws a NullReferenceException. If the
                // context returns null rules, the cache stays null and the search repeats on the
                // next call.
                if (m_CurrentRules == null)
                {
                    LockSceneContext context = GameObject.FindObjectOfType<LockSceneContext>();
                    m_CurrentRules = context == null ? GameObject.FindObjectOfType<LockClientSceneContext>().LockRules : context.LockRules;
                }

                return m_CurrentRules;
            }
        }

        [Header("Animation")]
        public float VelocityAnimationMultiplier = 1f;
        public float RandomAnimationsMinInterval = 1f;
        public float RandomAnimationsMaxInterval = 2f;
        public float ThrowDelay = 0.2f;
        public float BombLifeTimePanicThreshold = 2f;

        // SOUND
        [Header("Sound")]
        public float BombImpactSoundVelocityThreshold = 1f;
        public float BombImpactSoundDelay = 0.25f;
        public AudioList.Sounds ClientWarningSound = AudioList.Sounds.PSUCHO_CLIENT_BUZZ;

        [Header("Client")]
        public bool VibrationEnabled = true;
        [Tooltip("How soon should the vibration start? This is the amount of seconds left on the bomb.")]
        public float BombLifetimeVibrationStart = 2f;
        [Tooltip("How often should the vibration happen, once it's started. In seconds.")]
        public float VibrationInterval = .5f;

        [Header("Tutorial")]
        public float MovemenPracticeTime = 8f;
        public float MergeBombTutorialTime = 5f;
        public float SecundaryControlHoldTime = 1.0f;
        public float BombPracticeTime = 8f;
        public float MergePracticeTime = 8f;
        public float TutorialBombHitBlinkDuration = 2f;
        public float TutorialBombHitBlinkFrequency = 0.2f;


        [Header("Sabotage effects")]
        public float FrozenSpeedMultiplier = 0.1f;
        public float FrozenFrictionMultiplier = 0.5f;
    }
}
