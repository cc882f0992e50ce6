/*
 * Holds the tunable values for the Heavy mode as an asset created from the Game rules/Heavy menu.
 * It covers chain visuals, ball and camera options, collisions, stomping, scoring and tutorial
 * timing. Code reads the active set through the static Instance property, which finds it once from
 * the scene's server or client context and then caches it.
 */
using Frantics.Core;

using UnityEngine;

namespace Frantics.Heavy
{
    [CreateAssetMenu(menuName = "Game rules/Heavy")]
    public class HeavyRules : GameRules
    {
        #region Data - Inspector

        /// Chain///
        [Header( "Visual Chain Settings" )]
        public int ChainLinkCount = 4;
        public float ChainDamper;
        public float ChainSpring = 300f;
        public float ChainMinDistance;
        public float ChainMaxDistance = 0.1f;
        public float ChainTolerance = 0.025f;

        /// Game ///
        [Header( "Game" )]
        public bool RandomizePlayerPositions;
        public bool PlaceGoalkeeperOnTop;
        public ParticleList.ParticleSystems PlayerToPlayerCollisionEffect;
        public ParticleList.ParticleSystems BallHitWallCollisionEffect;

        /// Ball ///
        [Header( "Ball" )]
        public bool SingleBall = false;
        public bool ColorBallWhenInfluencedByPlayer = false;
        [Header( "Camera" )]
        public bool TrackPlayers;
        public bool TrackBalls;

        /// Collision ///
        [Header( "Collision" )]
        public float AdditionalBounceForce = 3.0f;
        public float BallImpactForce = 5.0f;
        public float BallWallAudioImpactForceThreshold = 1.0f;

        /// Boosts ///
        [Header( "Boosts" )]
        public float BoostedPlayerSpeed = 15f;

        /// Stomping ///
        [Header( "Stomping" )]
        public bool EnableStomping = true;
        public float StompForce;
        public float StompPowerForce;
        public float StompRange = 3.0f;
        public float StompLongRange = 5.0f;
        [Tooltip("How much of the stomp force should be applied upwards. 0 means no upwards force and 1 means equal amount of force upwards and horizontal.")]
        public float StompUpwardsFactor = 0.5f;  // How much of the impact should be applied upwards. 0 means no upwards force and 1 means equal amount of force upwards and horizontal.
        public float StompCooldownTime;
        public float StompLongCooldownTime;
        [Tooltip( "How many seconds after pressing the button should the actual stomp happen. Use this to match the stomp with the animation." )]
        public float StompDelay = 0.0f;
        public bool StompAffectsPlayers;

        /// Scoring ///
        [Header( "Goals" )]
        public bool AddPointToGoalScorer = true;
        public bool RemovePointFromGoalOwner = true;
        public int InitialScore;

        /// Tutorial ///
        [Header( "Tutorial" )]
        public float SecundaryControlDurationTime = 5f;
        public float SecundaryControlHoldTime = 1f;    // How long the player has to keep the secundary button pressed
        /// <summary>
        /// Number of balls that SpawnPracticeBalls creates. Zero or less creates none.
        /// </summary>
        public int PracticeBallsCount = 10;
        public float MovementPracticeDuration = 10;
        public float DelayBeforeStomp = 4f;
        public float StompPracticeDuration =4f;

        #endregion // Data - Inspector



        #region Data - Interface - Properties

        // Returns the current set of rules.
        public static HeavyRules Instance
        {
            // The first lookup's result is cached in the static field and returned on every later
            // call. The server HeavySceneContext is tried first, then HeavyClientSceneContext, so
            // one of them is expected to be in the scene.
            get
            {
                if( m_CurrentRules == null )
                {
                    HeavySceneContext context = FindObjectOfType<HeavySceneContext>();
                    m_CurrentRules = context == null ? FindObjectOfType<HeavyClientSceneContext>().HeavyRules : context.HeavyRules;
                }
                return m_CurrentRules;
            }
        }

        #endregion // Data - Interface - Properties



        #region Data - Private - Static

        /// <summary>
        /// Shared by all callers. Nothing shown resets it once it is set.
        /// </summary>
        private static HeavyRules m_CurrentRules = null;

        #endregion // Data - Private - Static
    }
}
