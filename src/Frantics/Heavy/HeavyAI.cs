/*
 * Drives an AI-controlled Heavy player by steering between chasing its ball and guarding its
 * player zone, and by raising a stomp button event for its player. InitializeAI sets up one
 * gameplay state tied to the action-button client state and listens for client state updates
 * addressed to this player. Every think interval, ConsiderBehaviour rebalances the two steering
 * weights from a randomised aggression score. Each gameplay update checks whether a stomp is
 * allowed, and after each stomp PrepareNextStomp rerolls the distance, alignment limit and
 * cooldown for the next one.
 */
using GalvoNor.AI;
using UnityEngine;
using GalvoNor;
using Frantics.UIClient;

namespace Frantics.Heavy
{
    public class HeavyAI : BaseAI, IHeavySceneContextInjector
    {
        public HeavySceneContext HeavySceneContext { get; set; }

        /// <summary>
        /// Casts the base Player, which relies on this AI being attached to a HeavyPlayer.
        /// </summary>
        private HeavyPlayer HPlayer { get { return (HeavyPlayer)Player; } }

        private AIGyroMovement m_GyroMovement;
        private AISteerToTarget m_SteerToTarget;
        private AISteerGuardArea m_SteerGuardArea;

        private BehaviourState m_BehaviourState;

        private float m_NextThinkTime;
        private float m_NextStompDistance;
        private float m_NextStompMaxDotProd;
        private float m_NextStompAllowedTime;

        public HeavyAI()
        {
            // These are constructor defaults; serialized values from the inspector replace them
            // once the component is loaded.
            m_ThinkTimeRange             = new Vector2( 0.2f, 2.0f ); // These Think() and state change intervals simulate the slowdown a player experiences in the menu.
            m_StompDistanceRange         = new Vector2( 2.0f, 5f );
            m_StompMaxDotProdRange       = new Vector2( 0.75f, 0.9f );
            m_StompIntervalRange         = new Vector2( 0.75f, 3f );
            m_AggressionRandomnessRange  = new Vector2( -0.25f, 0.75f );
           
            m_CloseToGoalAggresionDistance = 7.1f;
            m_CloseToGoalAggresionMultiplier = 0.1f;
            m_BallBetweenPlayerAndGoalAggressionMultiplier = 1.4f; // ensure this is higher than ball aggression multiplier!
        }

        [SerializeField]
        private float m_CloseToGoalAggresionDistance;
        [SerializeField]
        private float m_CloseToGoalAggresionMultiplier;
        [SerializeField]
        private float m_BallBetweenPlayerAndGoalAggressionMultiplier;
        [SerializeField]
        private Vector2 m_ThinkTimeRange, m_StompDistanceRange, m_StompMaxDotProdRange, m_StompIntervalRange, m_AggressionRandomnessRange;

        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);
            CreateState( UIClientStates.ACTION_BUTTON, OnGameplayStateUpdate, OnGameplayEnter, null );

            m_GyroMovement                  = GetComponent<AIGyroMovement>();
            m_SteerToTarget                 = GetComponent<AISteerToTarget>();
            m_SteerGuardArea                = GetComponent<AISteerGuardArea>();

			Debug.Assert                    ( m_GyroMovement );
            Debug.Assert                    ( m_SteerToTarget );
            Debug.Assert                    ( m_SteerGuardArea );

            KNEvents.Instance.AddListener   <HeavyStateUpdateMessageEvent>( OnClientStateUpdated );

            m_GyroMovement.Initialize       ( new HeavyGyroAxisMessageEvent{ Message = new GyroAxisMessage() } );
            m_GyroMovement.UpIsZ            = true;
            m_GyroMovement.NormalizeMoveVector = false;
        }

        private void OnClientStateUpdated( HeavyStateUpdateMessageEvent e ) 
		{
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // destroyed AI unsubscribes itself the first time the event reaches it.
            if( this == null ) // not sure why, but if this AI is destroyed, I hear this event all over the rest of the round
            {
                KNEvents.Instance.RemoveListener <HeavyStateUpdateMessageEvent>( OnClientStateUpdated );
                return;
            }

			if( Player.Guid != e.PlayerGuid ) { return; }

			SetClientState( e.Message );
		}

        private void OnGameplayEnter( FSMState from )
        {
            // Resetting to NONE sets the change probability to 1 on the next ConsiderBehaviour,
            // which forces a behaviour choice on the first think.
            m_BehaviourState = BehaviourState.NONE;
            m_SteerGuardArea.Target = HPlayer.PlayerZone.transform;
            m_SteerToTarget.Target  = HPlayer.GetConnectedBall().transform;
            PrepareNextStomp();
        }

        private void OnGameplayStateUpdate()
        {
            if( Time.time > m_NextThinkTime )
            {
                ConsiderBehaviour();
                // The next think is scheduled 0.2 to 2 seconds out by default, so the steering
                // weights change in irregular steps rather than every frame.
                m_NextThinkTime = Time.time + Random.Range( m_ThinkTimeRange.x, m_ThinkTimeRange.y );
            }

            Vector3 ballPos     = HPlayer.GetConnectedBall().transform.position;
            Vector3 goalPos     = HPlayer.PlayerZone.transform.position;
            HeavyBall heavyBall = HPlayer.GetConnectedBall();
            float distToBall    = Vector3.Distance( heavyBall.cachedTransform.position, Player.cachedTransform.position );

            Vector3 dirFromPlayerToBall = ( ballPos - HPlayer.transform.position ).normalized;
            Vector3 dirFromBallToGoal   = ( goalPos - ballPos ).normalized;
            // A dot near 1 means the ball lies between the player and its zone, lined up toward
            // the zone. A dot near -1 means the player is between the ball and the zone.
            float dotProduct = Vector3.Dot( dirFromPlayerToBall, dirFromBallToGoal );

            // Example with rolled limits of 3.5 units and 0.8: a ball 2 units away at dot 0.6
            // passes, while the same ball at dot 0.85, lined up toward the zone, is held back.
            bool canStomp =
                m_ClientState.ActionButtonInteractable &&
                Time.time > m_NextStompAllowedTime &&
                distToBall < m_NextStompDistance &&
                dotProduct < m_NextStompMaxDotProd;

            if( canStomp )
            {
                PrepareNextStomp();
                // The stomp is requested by raising a button-down event for this player's Guid
                // rather than by calling the player directly.
                KNEvents.Instance.Raise
                ( new HeavyButtonDownMessageEvent{ PlayerGuid = Player.Guid, Message = new ButtonDownMessage{ ButtonId = 1 }} );
            }
        }

        private enum BehaviourState
        {
            NONE,
            DEFENSIVE,
            OFFENSIVE
        }

        private void PrepareNextStomp()
        {
            m_NextStompDistance = Random.Range( m_StompDistanceRange.x, m_StompDistanceRange.y );
            m_NextStompMaxDotProd = Random.Range( m_StompMaxDotProdRange.x, m_StompMaxDotProdRange.y );
            // The cooldown is an absolute time: the current time plus 0.75 to 3 seconds by
            // default.
            m_NextStompAllowedTime = Time.time + Random.Range( m_StompIntervalRange.x, m_StompIntervalRange.y );
        }

        private void ConsiderBehaviour()
        {
            //-1.0 is defensive, 1.0 is offensive.
            float aggression = Random.Range( m_AggressionRandomnessRange.x, m_AggressionRandomnessRange.y );

            Vector3 ballPos = HPlayer.GetConnectedBall().transform.position;
            Vector3 goalPos = HPlayer.PlayerZone.transform.position;
            float dist = Vector3.Distance( ballPos, goalPos );
            // A ball far from the zone raises aggression and a near one lowers it. With the
            // default settings, a ball 12 units away adds (12 - 7.1) * 0.1 = 0.49, and one 3 units
            // away subtracts 0.41.
            aggression += ( dist - m_CloseToGoalAggresionDistance ) * m_CloseToGoalAggresionMultiplier;

            // The AI gets less aggressive if the ball is in between the player and the goal.

            Vector3 dirFromPlayerToBall = ( ballPos - HPlayer.transform.position ).normalized;
            Vector3 dirFromBallToGoal = ( goalPos - ballPos ).normalized;
            float dotProduct = Vector3.Dot( dirFromPlayerToBall, dirFromBallToGoal );

            // Only alignment above 0.5 counts: with dot 0.8 and the default 1.4 multiplier,
            // aggression drops by 0.42.
            if( dotProduct > 0.5f )
            {
                aggression -= ( dotProduct - 0.5f ) * m_BallBetweenPlayerAndGoalAggressionMultiplier;
            }

            float changeBehaviourProbability = 0.01f;

            if( m_BehaviourState == BehaviourState.NONE )
            {
                changeBehaviourProbability = 1f;
            }
            else
            {
                // Once a behaviour exists, a switch is rerolled with probability 0.01 plus the
                // size of aggression. Strong scores in either direction therefore re-pick often,
                // and near-zero scores mostly keep the current weights.
                changeBehaviourProbability += Mathf.Abs( aggression );
            }

            // Example: a base of 0.25, a ball 12 units from the zone and dot 0.8 give 0.25 + 0.49
            // - 0.42 = 0.32. The state becomes OFFENSIVE, with weight 0.66 on the ball and 0.34 on
            // guarding the zone.
            if( changeBehaviourProbability > Random.Range( 0, 1f ) )
            {
                m_BehaviourState = ( aggression > 0 ) ? BehaviourState.OFFENSIVE : BehaviourState.DEFENSIVE;
                // Clamping after the state is chosen keeps both weights within 0 to 1, and they
                // always sum to 1.
                aggression = Mathf.Clamp( aggression, -1f, 1f );
                float weightAToTarget = 0.5f + ( aggression * 0.5f );
                float weightGuardArea = 1f - weightAToTarget;
                m_SteerToTarget.Weight = weightAToTarget;
                m_SteerGuardArea.Weight = weightGuardArea;
            }
        }
    }
}
