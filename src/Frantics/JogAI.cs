/*
 * Drives a jog player from AI by issuing swipe inputs. InitializeAI registers a coroutine state
 * for the swipe action, subscribes to state update messages filtered by player Guid, and prepares
 * the swipe movement component. In that state, each evaluation runs at a random interval. It
 * raycasts forward for a wall, looks for objectives beside and below the player, and fills a list
 * where each direction appears once per vote. A uniform random pick from the list makes directions
 * with more entries more likely. The chosen direction is sent as a swipe only if the client state
 * still enables it.
 */
using UnityEngine;
using System.Collections;
using GalvoNor;
using GalvoNor.AI;

using Frantics.Jog;
using Frantics.UIClient;
using System.Collections.Generic;

namespace Frantics
{
    namespace Jog
    {
        public class JogAI : GalvoNor.AI.BaseAI, IJogSceneContextInjector
        {
            /// <summary>
            /// Time.time before which OnGameplayStateUpdate returns without evaluating.
            /// </summary>
            private float m_NextEvaluateTime;

            /// <summary>
            /// Together with m_IsNowGrounded, detects the evaluation at which the player lands;
            /// landing is sampled only at evaluation times.
            /// </summary>
            private bool m_IsLastGrounded = true;
            private bool m_IsNowGrounded = true;
            
            [SerializeField]
            private float m_JumpDelay = 0.2f;

            /// <summary>
            /// Time.time before which an upward move is not offered; set on landing.
            /// </summary>
            private float m_TimeDelayJump;

            [SerializeField]
            private float m_RaycastRange = 20.0f;
            [SerializeField]
            private LayerMask m_RaycastMask;
            [SerializeField]
            private LayerMask m_RaycastObjectiveMask;
            [SerializeField]
            private string m_RaycastTagToCheck = "Wall";

            private bool m_FoundDesiredTarget;

            /// <summary>
            /// Checked in the X/Y plane, since CanMoveToSpot drops the z coordinate.
            /// </summary>
            [SerializeField]
            private Rect m_LevelBounds;

            /// <summary>
            /// Probability, from 0 to 1, of moving when no wall forces a move.
            /// </summary>
            [SerializeField]
            private float m_MoveWithoutStressChance = 0.2f;
            /// <summary>
            /// Minimum and maximum seconds between evaluations, held in x and y.
            /// </summary>
            [SerializeField]
            private Vector2 m_EvaluateDuration;
            /// <summary>
            /// Weighted pool of candidate directions, cleared at each evaluation.
            /// </summary>
            private List<Vector2> m_AvailableDirs;

            private AISwipeMovement m_SwipeMovement;

            public JogAI()
            {
                // Constructor values act only as defaults; Unity's serialized values for the field
                // replace them on load.
                m_EvaluateDuration = new Vector2(0.3f, 0.5f);
                m_AvailableDirs = new List<Vector2>();
            }

            public JogSceneContext JogSceneContext { get; set; }
            protected override void InitializeAI()
            {
                base.InitializeAI();

                this.Inject(gameObject);

                CreateCoroutineState(UIClientStates.ACTION_SWIPE
                       , OnGameplayStateUpdate
                       , OnGameplayEnter
                       , null);



                KNEvents.Instance.AddListener<JogStateUpdateMessageEvent>(OnClientStateUpdated);

                m_SwipeMovement = GetComponent<AISwipeMovement>();
                m_SwipeMovement.Initialize(Player.Guid, new JogSwipeMessageMessageEvent() { Message = new SwipeMessage() });
            }

            private void UpdateEvaluationTime()
            {
                // With the default 0.3 to 0.5 range, the next decision comes 0.3 to 0.5 seconds
                // from now.
                m_NextEvaluateTime = Time.time + Random.Range(m_EvaluateDuration.x, m_EvaluateDuration.y);
            }

            #region CLIENT REALTIME EVENTS BINDING

            void OnClientStateUpdated(JogStateUpdateMessageEvent e)
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so the listener removes itself at the first message after destruction.
                if(this == null)
                {
                    KNEvents.Instance.RemoveListener<JogStateUpdateMessageEvent>(OnClientStateUpdated);
                    return;
                }

                // Messages arrive for all players; only those for this player are applied.
                if (Player.Guid != e.PlayerGuid)
                {
                    return;
                }

                SetClientState(e.Message);
            }

            IEnumerator OnGameplayEnter(GalvoNor.FSMState from)
            {
                UpdateEvaluationTime();

                yield break;
            }

            void OnGameplayStateUpdate()
            {
                if (m_NextEvaluateTime > Time.time)
                {
                    return;
                }

                // Returns without resetting the timer, so the check repeats on each later update
                // while the player stays on the objective.
                if (((JogPlayer)Player).OnObjective)
                {
                    D.GameLog.Invoke("Is On Objective: " + Player.AvatarInfo.name, gameObject);
                    return;
                }

                m_AvailableDirs.Clear();


                bool shouldMove = false;
                bool needsToMove = false;

                m_FoundDesiredTarget = false;
                RaycastHit hit;
                // Rays start half a unit above the player's position and point along +Z.
                Vector3 origin = cachedTransform.position + Vector3.up * 0.5f;
                if (Physics.Raycast(origin, Vector3.forward, out hit, m_RaycastRange, (int)m_RaycastMask))
                {
                    // A wall ahead forces a move this evaluation and skips the random roaming
                    // chance.
                    if (hit.collider.tag == m_RaycastTagToCheck)
                    {
                        D.GameLog.Invoke("Wall stuff is here! " + Player.AvatarInfo.name, gameObject);
                        shouldMove = true;
                        needsToMove = true;
                    }
                    else
                    {
                        D.GameError.Invoke("Hit something weird: " + hit.collider.gameObject.name + " | " + Player.AvatarInfo.name, gameObject);
                    }
                }

                // The assignment inside the condition stores the grounded result and tests it in
                // one step.
                if (m_IsNowGrounded = JogSceneContext.GridManager.IsOnGroundOrPlayer(Player.PlayerID))
                {
                    // Landing after being airborne starts the jump delay. E.g. a landing seen at
                    // Time.time 10.0 with the 0.2 default blocks Up until after 10.2.
                    if (!m_IsLastGrounded)
                    {
                        D.GameLog.Invoke("Start Delay for next jump: " + Player.AvatarInfo.name + " | Delay: " + m_JumpDelay, gameObject);
                        m_TimeDelayJump = Time.time + m_JumpDelay;
                    }
                }
                m_IsLastGrounded = m_IsNowGrounded;


                // Objective checks at 1.5 and 3.0 units on x are paired with grid offsets 1 and 2.
                // Each check that finds no player there adds four entries for that side.
                if (HasButtonOnDirection(origin, Vector2.right * 1.5f))
                {
                    bool isOccupied = true;
                    if (!JogSceneContext.GridManager.IsPlayerAround(Player.PlayerID, 1, 0))
                    {
                        isOccupied = false;
                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.right);
                        }
                    }
                    

                    D.GameLog.Invoke("Has button 1 right of player: " +  Player.AvatarInfo.name + " | IsOccupied: " + isOccupied, gameObject);
                }

                if (HasButtonOnDirection(origin, Vector2.right * 3.0f))
                {
                    bool isOccupied = true;
                    if (!JogSceneContext.GridManager.IsPlayerAround(Player.PlayerID, 2, 0))
                    {
                        isOccupied = false;
                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.right);
                        }
                    }

                    D.GameLog.Invoke("Has button 2 right of player: " + Player.AvatarInfo.name + " | IsOccupied: " + isOccupied, gameObject);
                }

                if (HasButtonOnDirection(origin, Vector2.left * 1.5f))
                {
                    bool isOccupied = true;
                    if (!JogSceneContext.GridManager.IsPlayerAround(Player.PlayerID, -1, 0))
                    {
                        isOccupied = false;
                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.left);
                        }
                    }

                    D.GameLog.Invoke("Has button 1 left of player: " + Player.AvatarInfo.name + " | IsOccupied: " + isOccupied, gameObject);
                }

                if (HasButtonOnDirection(origin, Vector2.left * 3.0f))
                {
                    bool isOccupied = true;
                    if (!JogSceneContext.GridManager.IsPlayerAround(Player.PlayerID, -2, 0))
                    {
                        isOccupied = false;
                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.left);
                        }
                    }

                    D.GameLog.Invoke("Has button 2 left of player: " + Player.AvatarInfo.name + " | IsOccupied: " + isOccupied, gameObject);
                }

                if (HasButtonOnDirection(origin, Vector2.down))
                {
                    bool isOccupied = true;
                    // This branch runs when a player is reported directly below. The pool then
                    // gets four left and four right entries instead of down.
                    if (JogSceneContext.GridManager.IsPlayerAround(Player.PlayerID, 0, -1))
                    {
                        isOccupied = false;
                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.left);
                        }

                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.right);
                        }
                    }

                    else
                    {
                        for (int i = 0; i < 4; ++i)
                        {
                            m_AvailableDirs.Add(Vector2.down);
                        }
                    }
                    D.GameLog.Invoke("Has button under player: " + Player.AvatarInfo.name + " | IsOccupied: " + isOccupied, gameObject);
                }

                // With no wall ahead, roaming happens only with m_MoveWithoutStressChance
                // probability; e.g. 0.2 roams on about one evaluation in five.
                if (needsToMove == false)
                {
                    shouldMove = Random.value < m_MoveWithoutStressChance;
                    D.GameLog.Invoke("Does not need to move: " + Player.AvatarInfo.name + " | Should move: " + shouldMove, gameObject);
                }

                // Free moves add one entry each, so objective votes of four dominate. E.g. four
                // right from an objective plus one free right and one free left gives right a 5 in
                // 6 chance.
                if (shouldMove)
                {
                    if (CanMoveToSpot(origin, Vector2.right) && IsSpotSafe(Vector2.right))
                    {
                        m_AvailableDirs.Add(Vector2.right);
                    }

                    if (CanMoveToSpot(origin, Vector2.left) && IsSpotSafe(Vector2.left))
                    {
                        m_AvailableDirs.Add(Vector2.left);
                    }

                    

                    // Up is also held back until the jump delay after landing has passed.
                    if (CanMoveToSpot(origin, Vector2.up) && IsSpotSafe(Vector2.up) && m_TimeDelayJump < Time.time)
                    {
                        m_AvailableDirs.Add(Vector2.up);
                    }

                    if (CanMoveToSpot(origin, Vector2.down) && IsSpotSafe(Vector2.down))
                    {
                        m_AvailableDirs.Add(Vector2.down);
                    }
                }

                if(m_AvailableDirs.Count > 0)
                {
                    Vector2 dir = m_AvailableDirs[Random.Range(0, m_AvailableDirs.Count)];

                    // Objective entries were added without a direction check, so the pick is
                    // rechecked against the enabled swipe directions.
                    if (IsMovementAllowed(dir))
                    {
                        m_SwipeMovement.Swipe(dir);
                    }
                }


                // The timer is reset after every full evaluation, whether or not a swipe was sent.
                UpdateEvaluationTime();
            }

            private bool IsMovementAllowed(Vector2 offset)
            {
                // Each nonzero component needs its direction's bit to be set. A zero offset
                // passes, and a diagonal needs both bits.
                if ( (offset.x > 0 && (Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Right) == 0)
                    || (offset.x < 0 && (Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Left) == 0)
                    || (offset.y > 0 && (Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Up) == 0)
                    || (offset.y < 0 && (Player.BaseClientState.SwipeEnabledDirections & Common.GenericSwipeInput.SwipeDirections.Down) == 0)
                    )
                {
                    return false;
                }

                return true;
            }

            private bool CanMoveToSpot(Vector3 origin, Vector2 offset)
            {
                if(!IsMovementAllowed(offset))
                {
                    return false;
                }

                // The origin includes the half-unit lift, so the target point is tested at that
                // height; z is dropped.
                Vector2 targetPos = (Vector2)origin + offset;
                return m_LevelBounds.Contains(targetPos);
            }

            private bool IsSpotSafe(Vector2 offset)
            { 
                RaycastHit hit;
                Vector3 origin = cachedTransform.position + Vector3.up * 0.5f + new Vector3(offset.x, offset.y, 0);
                // A spot is unsafe only when the forward ray from the shifted origin hits a
                // collider with the wall tag; no hit, or any other tag, counts as safe.
                if (Physics.Raycast(origin, Vector3.forward, out hit, m_RaycastRange, (int)m_RaycastMask))
                {
                    if (hit.collider.tag == m_RaycastTagToCheck)
                    {
                        return false;
                    }
                }

                return true;
            }

            private bool HasButtonOnDirection(Vector3 origin, Vector2 rayOffset)
            {
                RaycastHit hit;
                Vector3 off = origin + new Vector3(rayOffset.x, rayOffset.y, 0);
                // Uses the objective mask and ignores trigger colliders. Only a hit tagged
                // Objective counts, and such a hit also sets m_FoundDesiredTarget.
                if (Physics.Raycast(off, Vector3.forward, out hit, m_RaycastRange, (int)m_RaycastObjectiveMask, QueryTriggerInteraction.Ignore))
                {
                    if (hit.collider.CompareTag("Objective"))
                    {
                        m_FoundDesiredTarget = true;
                        return true;
                    }
                }

                return false;
            }
            #endregion
        }
    }
}
