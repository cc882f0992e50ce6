/*
 * Bot controller for a grid game. At random intervals it picks a goal field, finds a grid path to
 * it over a map of visually safe fields, and turns the next step into a swipe in one of four
 * directions. Candidate directions go into a weighted list, four copies for a step toward the goal
 * and two for a fallback step the other way. One entry is then drawn at random and swiped if the
 * client state allows that direction. Client state updates arrive through KNEvents, and in the
 * trap placement state it sends a bomb request after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using GalvoNor.AI;
using UnityEngine;

namespace Frantics.Trappy
{
    public class TrappyAI : BaseAI, ITrappySceneContextInjector
    {
        /// <summary>
        /// OnGameplayStateUpdate does nothing until Time.time reaches this value.
        /// </summary>
        private float m_NextEvaluateTime;

        [SerializeField]
        private float m_RaycastRange;
        
        [SerializeField]
        private LayerMask m_RaycastMask;

        [SerializeField]
        private string m_RaycastTagToCheck;

        [SerializeField]
        private Rect m_LevelBounds;

        [SerializeField]
        private float m_MoveWithoutStressChance;
        /// <summary>
        /// Minimum (x) and maximum (y) seconds between decisions.
        /// </summary>
        [SerializeField]
        private Vector2 m_EvaluateDuration;
        /// <summary>
        /// Weighted pool of candidate directions, emptied after each draw.
        /// </summary>
        private List<Vector2> m_AvailableDirs;
        /// <summary>
        /// Direction to skip on the x axis at the next decision; Vector2.zero means none.
        /// </summary>
        private Vector2 m_PreventDirection;

        private AISwipeMovement m_SwipeMovement;
        
        /// <summary>
        /// Sets defaults; serialized inspector values replace the serialized fields after
        /// construction.
        /// </summary>
        public TrappyAI()
        {
            m_EvaluateDuration = new Vector2( 0.6f, 1.5f );
            m_RaycastRange = 20;
            m_RaycastTagToCheck = "Wall";
            m_MoveWithoutStressChance = 0.2f;
            m_AvailableDirs = new List<Vector2>();
            m_PreventDirection = Vector2.zero;
            m_PreviousGoal = Vector2Int.zero;
        }

        public TrappySceneContext Trappy { get; set; }

        private Vector2Int m_PreviousGoal;

        /// <summary>
        /// Maps a row key to per-field safety flags; InitializeMap rebuilds it and it is handed to
        /// the pathfinder.
        /// </summary>
        private Dictionary<int, List<bool>> m_Map;
        private AIGridPathfinder m_PathFinder;
        /// <summary>
        /// Remaining path; entries at the front are dropped as the player reaches them.
        /// </summary>
        private List<Vector2Int> m_Path;
        private bool m_FirstMoveDone;

        /// <summary>
        /// Created on first use.
        /// </summary>
        private AIGridPathfinder PathFinder
        {
            get
            {
                if( m_PathFinder == null )
                {
                    m_PathFinder = new AIGridPathfinder();
                }

                return m_PathFinder;
            }
        }

        private TrappyClientState ClientState { get { return (TrappyClientState) m_ClientState; } }

        protected override void InitializeAI()
        {
            base.InitializeAI();

            this.Inject( gameObject );

            // ACTION_SWIPE runs the decision loop on every update, while PLACE_TRAPS only acts on
            // entry.
            CreateCoroutineState( UIClient.UIClientStates.ACTION_SWIPE, OnGameplayStateUpdate, OnGameplayEnter );
            CreateCoroutineState( TrappyUIClientStates.PLACE_TRAPS, null, OnPlaceTrapEnter );

            KNEvents.Instance.AddListener<TrappyStateUpdateMessageEvent>( OnClientStateUpdated );

            m_SwipeMovement = GetComponent<AISwipeMovement>();
            // Swipes are sent as TrappySwipeMessageMessageEvent under this player's Guid.
            m_SwipeMovement.Initialize( Player.Guid, new TrappySwipeMessageMessageEvent { Message = new SwipeMessage() } );
        }

        private void OnClientStateUpdated( TrappyStateUpdateMessageEvent e )
        {
            // Unity's overloaded == reports a destroyed component as null, so a listener still
            // registered after destruction removes itself here.
            if( this == null )
            {
                KNEvents.Instance.RemoveListener<TrappyStateUpdateMessageEvent>( OnClientStateUpdated );
                return;
            }

            // Every AI receives every update, and only this player's message is applied.
            if( Player.Guid != e.PlayerGuid ) { return; }

            SetClientState( e.Message );
        }

        private IEnumerator OnPlaceTrapEnter( GalvoNor.FSMState fromState )
        {
            // Waits 1.5 s, then requests a bomb with Vector2Int.invalid as both coordinates.
            yield return new WaitForSeconds( 1.5f );

            KNEvents.Instance.Raise( new TrappyTrapPositionMessageEvent
            {
                PlayerGuid = Player.Guid,
                Message = new TrapPositionMessage
                {
                    TrapType = TrappyClientState.TrapType.BOMB, 
                    x = Vector2Int.invalid.x, 
                    y = Vector2Int.invalid.y
                }
            } );

            yield break;
        }

        private IEnumerator OnGameplayEnter( FSMState from )
        {
            InitializeMap();
            UpdateEvaluationTime();

            yield break;
        }

        private void InitializeMap()
        {
            var fm = Trappy.FieldsManager;

            m_Map = new Dictionary<int, List<bool>>();

            foreach( var row in fm.Fields )
            {
                var vals = new List<bool>();

                // One flag per field, in list order, so index i in the map lines up with
                // row.Value[i].
                for( int i = 0; i < row.Value.Count; ++i )
                {
                    vals.Add( fm.IsFieldVisualySafe( row.Value[ i ].Position ) );
                }

                m_Map.Add( row.Key, vals );
            }
        }

        private void UpdateEvaluationTime()
        {
            // Example: with the defaults 0.6–1.5, the next decision comes 0.6 to 1.5 s from now.
            m_NextEvaluateTime = Time.time + UnityEngine.Random.Range( m_EvaluateDuration.x, m_EvaluateDuration.y );
        }

        private void OnGameplayStateUpdate()
        {
            if( m_NextEvaluateTime > Time.time )
            {
                return;
            }

            bool canPerformMovement = true;

            #region TrapMovementBlock

            bool performPathMovement = true;

            #endregion

            bool keepPreventDirection = false;

            if( !performPathMovement )
            {
                canPerformMovement = UnityEngine.Random.value < m_MoveWithoutStressChance;
            }

            if( canPerformMovement )
            {
                #region PathMovement

                TrappyPlayer tp = (TrappyPlayer) Player;
                TrappyFieldsManager fm = Trappy.FieldsManager;

                var goalPos = GetGoalPosition();

                // The first decision always swipes up and only plans a path; following the path
                // starts at the next decision.
                if( !m_FirstMoveDone )
                {
                    // First always move up
                    m_AvailableDirs.Add( Vector2.up );
                    m_FirstMoveDone = true;

                    m_PreviousGoal = goalPos;

                    InitializeMap();

                    m_Path = PathFinder.FindPath( new SearchParameters( tp.FieldPosition, goalPos, m_Map ) );
                }
                else
                {
                    // The chance of a random step is a lerp from these bounds by
                    // ReactionSpeedNormalized: 0 gives 5%, 0.5 gives 20% and 1 gives 35%.
                    const float c_RandomMovementProbabilityMin = 0.05f;
                    const float c_RandomMovementProbabilityMax = 0.35f;

                    // There is x% chance to perform random movement, rather than toward certain location
                    // But the better AI speed, the smaller this chance will be
                    if( UnityEngine.Random.value < Mathf.Lerp( c_RandomMovementProbabilityMin, c_RandomMovementProbabilityMax, Personality.ReactionSpeedNormalized ) )
                    {
                        m_AvailableDirs.Add( (Vector2) Vector2Int.FourDirections.Random() );
                    }
                    else
                    {
                        // We changed position, convert the map once again
                        if( m_PreviousGoal != goalPos || UnityEngine.Random.value <= 0.1f /* We are making a new path anyway to make it less perfect*/)
                        {
                            // Reached when the goal has moved, and also on about 10% of the other
                            // decisions.
                            m_PreviousGoal = goalPos;

                            InitializeMap();

                            // Get the path again
                            m_Path = PathFinder.FindPath( new SearchParameters( tp.FieldPosition, goalPos, m_Map ) );
                        }

                        // Do the movement
                        if( m_Path != null && m_Path.Count > 0 )
                        {
                            // Skips path entries the player already stands on. Example: path
                            // (2,3),(2,4),(3,4) with the player at (2,3) makes (2,4) the goal with
                            // index 1, so one entry is removed and (2,4),(3,4) remain.
                            goalPos = m_Path[ 0 ];

                            int index = 0;

                            for( int i = 1; i < m_Path.Count; ++i )
                            {
                                if( tp.FieldPosition == goalPos )
                                {
                                    goalPos = m_Path[ i ];
                                    index = i;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            for( int i = 0; i < index; ++i )
                            {
                                m_Path.RemoveAt( 0 );
                            }

                            // This is player minus goal, so a positive x means the goal lies to
                            // the left and a negative y means it lies up.
                            var dirTo = tp.FieldPosition - goalPos;

                            Vector2 dir = Vector2.zero;

                            if( dirTo.x != 0 )
                            {
                                dir = dirTo.x > 0 ? Vector2.left : Vector2.right;

                                // If there is a flamethrower on this position or we prevent movement on one axis
                                if( !fm.IsFieldVisualySafe( tp.FieldPosition + dir ) || m_PreventDirection == dir )
                                {
                                    dir = -dir;

                                    if( fm.IsFieldVisualySafe( tp.FieldPosition + dir ) && m_PreventDirection != dir )
                                    {
                                        // A fallback step away from the goal gets half the weight
                                        // of a direct step.
                                        for( int i = 0; i < 2; ++i)
                                        {
                                            m_AvailableDirs.Add( dir );
                                        }
                                    }
                                }
                                else if( m_PreventDirection != dir )
                                {
                                    for( int i = 0; i < 4; ++i )
                                    {
                                        m_AvailableDirs.Add( dir );
                                    }
                                }
                            }
                            // Both axes can add entries; with four copies each, x and y steps are
                            // equally likely.
                            if( dirTo.y != 0 )
                            {
                                // Unlike the x axis, m_PreventDirection is not checked on this
                                // axis.
                                dir = dirTo.y < 0 ? Vector2.up : Vector2.down;

                                // If there is a flamethrower on this position
                                if( !fm.IsFieldVisualySafe( tp.FieldPosition + dir ) )
                                {
                                    dir = -dir;

                                    if( fm.IsFieldVisualySafe( tp.FieldPosition + dir ) )
                                    {
                                        for( int i = 0; i < 2; ++i )
                                        {
                                            m_AvailableDirs.Add( dir );
                                        }
                                    }
                                    else if( m_AvailableDirs.Count == 0 )
                                    {
                                        // Both here and two moves away are not safe, we still need to move ahead

                                        if( fm.IsFieldVisualySafe( tp.FieldPosition + Vector2.left ) )
                                        {
                                            // Reached only when the list is still empty: step left
                                            // if that field is safe, else right. The reverse
                                            // direction is then blocked for the next decision so
                                            // the bot does not step straight back.
                                            m_AvailableDirs.Add( Vector2.left );

                                            m_PreventDirection = Vector2.right;
                                        }
                                        else // lets move right, can't be worse than here
                                        {
                                            m_AvailableDirs.Add( Vector2.right );
                                            m_PreventDirection = Vector2.left;
                                        }

                                        // Keeps m_PreventDirection in place past this decision.
                                        keepPreventDirection = true;
                                    }
                                }
                                else
                                {
                                    for( int i = 0; i < 4; ++i )
                                    {
                                        m_AvailableDirs.Add( dir );
                                    }
                                }
                            }
                        }
                    }
                }

                if( m_AvailableDirs.Count > 0 )
                {
                    // One uniform draw from the weighted list. Example: four left entries plus two
                    // down entries give left 4/6 and down 2/6.
                    var dir = m_AvailableDirs[ UnityEngine.Random.Range( 0, m_AvailableDirs.Count ) ];

                    // A disallowed draw is dropped, not retried; the list is still cleared and the
                    // next chance comes after the next wait.
                    if( IsMovementAllowed( dir ) ) 
                    {
                        m_SwipeMovement.Swipe( dir );
                    }

                    // Prevent movement on this axis only if we don't have any preferred movement afterward
                    if( !keepPreventDirection )
                    {
                        // When the list was empty this reset is skipped as well, so a blocked
                        // direction stays in place until a draw happens.
                        m_PreventDirection = Vector2.zero;
                    }

                    m_AvailableDirs.Clear();
                }

                #endregion
            }

            // Runs even when no move was made, so decisions stay spaced by m_EvaluateDuration.
            UpdateEvaluationTime();
        }

        /// <summary>
        /// The goal is the soup when nobody holds the flag, the nearest free spawn point when this
        /// player holds it, and otherwise the flag holder's field.
        /// </summary>
        private Vector2Int GetGoalPosition()
        {
            Vector2Int goalPos;

            // No player has a star
            if( Trappy.FieldsManager.PlayerWithFlag == null )
            {
                goalPos = Trappy.FieldsManager.SoupPosition;
            }
            else if( Trappy.FieldsManager.PlayerWithFlag == Player )
            {
                goalPos = Trappy.FieldsManager.GetClosestFreeSpawnPoint( ( (TrappyPlayer) Player ).FieldPosition );
            }
            else
            {
                goalPos = Trappy.FieldsManager.PlayerWithFlag.FieldPosition;
            }

            return goalPos;
        }

        private bool IsMovementAllowed( Vector2 offset )
        {
            // Each non-zero component of the offset needs its matching bit in
            // SwipeEnabledDirections, so a diagonal needs both bits.
            if( offset.x > 0 && ( Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Right ) == 0 ||
                    offset.x < 0 && ( Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Left ) == 0 ||
                    offset.y > 0 && ( Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Up ) == 0 ||
                    offset.y < 0 && ( Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Down ) == 0 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Besides the swipe permission, origin plus offset must fall inside m_LevelBounds;
        /// Contains uses only x and y.
        /// </summary>
        private bool CanMoveToSpot( Vector3 origin, Vector2 offset )
        {
            if( !IsMovementAllowed( offset )  )
            {
                return false;
            }

            Vector2 endPos = origin + (Vector3) offset;

            return m_LevelBounds.Contains( endPos );
        }
    }
}
