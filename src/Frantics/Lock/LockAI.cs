/*
 * Drives a computer-controlled Lock player: it either heads for a bomb that can be picked up or,
 * while carrying one, chases a random living opponent and raises button 1 presses. InitializeAI
 * registers a gameplay state. Its enter hook picks the first target, and its per-frame update
 * rechecks targets, throttles presses and keeps the steering component pointed at a bomb, a
 * player, a random floor point or one of two fallback points. CanGoThere decides reachability with
 * a raycast against sandbag layers, and retargeting is also forced every one to five seconds.
 * Client state updates addressed to this player are passed to the base AI's state.
 */
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;
using GalvoNor.AI;
using Frantics.PlayerComponents;
using System.Linq;
using Frantics.UIClient;

namespace Frantics.Lock
{
    public class LockAI : BaseAI, ILockSceneContextInjector
    {
        private AIGyroMovement m_GyroMovement;
        private AISteerToTarget m_SteerToTarget;

        private ServerPlayer m_TargetPlayer;
        private LockBomb m_TargetBomb;

        /// <summary>
        /// Presses are throttled: one is allowed once Time.time minus this stamp exceeds
        /// m_TimeBeforeNextButtonPress, which is re-rolled between the min and max intervals after
        /// each press.
        /// </summary>
        private float m_LastButtonPressTimeStamp;
        private float m_TimeBeforeNextButtonPress;
        [SerializeField]
        private float m_MinButtonPressInterval;
        [SerializeField]
        private float m_MaxButtonPressInterval;
        [SerializeField]
        private float m_ThrowAtPlayerRange = 3.0f;
        [SerializeField]
        private LayerMask m_SandbagLayer;

        private AIFleePoint m_LastPoint;
        private float m_LastCanGoToCheckTimeStamp;

        private Transform m_DumbTarget;
        /// <summary>
        /// Reusable transform that GoToRandomPoint moves to random floor points; like m_DumbTarget
        /// it is created in InitializeAI and destroyed in OnDestroy.
        /// </summary>
        private Transform m_RandomTarget;
        private bool m_HasRandomTarget;

        /// <summary>
        /// Time.time after which the update calls ChooseNewTarget no matter what; a completed
        /// ChooseNewTarget sets it one to five seconds ahead.
        /// </summary>
        private float m_ForceNewTargetTime;

        /// <summary>
        /// Rolled between 1 and 3 seconds when a player is targeted; once the carried bomb has less
        /// lifetime left than this, presses start even out of range.
        /// </summary>
        private float m_NextThrowTimeLeft;

        /// <summary>
        /// Each CanGoThere call writes the end point of its ray here, and red or green below for
        /// hit or clear.
        /// </summary>
        private Vector3 m_DebugTarget = Vector3.zero;
        private Color m_DebugRayColor = Color.blue;

        public LockSceneContext LockSceneContext { get; set; }

        private LockPlayer LPlayer
        {
            get
            {
                // Throws InvalidCastException if the base Player is not a LockPlayer.
                return (LockPlayer)Player;
            }
        }

        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);

            m_DumbTarget = new GameObject("AI DumbTarget").transform;
            m_RandomTarget = new GameObject("AI RandomTarget").transform;
            m_HasRandomTarget = false;

            // OnGameplayEnter runs when the FSM enters the ACTION_BUTTON state, and
            // OnGameplayStateUpdate runs while it stays there; there is no exit hook.
            CreateState(UIClientStates.ACTION_BUTTON, OnGameplayStateUpdate, OnGameplayEnter, null);

            KNEvents.Instance.AddListener<LockStateUpdateMessageEvent>(OnClientStateUpdated);

            m_GyroMovement = GetComponent<AIGyroMovement>();
            m_GyroMovement.Initialize(new LockGyroAxisMessageEvent() { Message = new GyroAxisMessage()});
            m_GyroMovement.UpIsZ = true;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_DumbTarget)
            {
                Destroy(m_DumbTarget.gameObject);
            }
            if (m_RandomTarget)
            {
                Destroy(m_RandomTarget.gameObject);
            }
        }

        private void OnClientStateUpdated(LockStateUpdateMessageEvent e)
        {
            // Unity's overloaded equality reports a destroyed component as null, so a dead AI
            // unsubscribes itself here instead of using its fields.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<LockStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            // All players share one event bus, so updates for other player Guids are dropped.
            if (Player.Guid != e.PlayerGuid)
            {
                return;
            }
            SetClientState(e.Message);
        }

        private void OnGameplayEnter(GalvoNor.FSMState from)
        {
            // Must be fetched before ChooseNewTarget, which assigns targets through
            // m_SteerToTarget.
            m_SteerToTarget = GetComponent<AISteerToTarget>();

            ChooseNewTarget();
            m_TimeBeforeNextButtonPress = Random.Range(m_MinButtonPressInterval, m_MaxButtonPressInterval);
            m_LastButtonPressTimeStamp = Time.time;
        }

        private void OnGameplayStateUpdate()
        {

            // Three cases: a bomb target that is no longer pickable, carrying a bomb, or neither;
            // in the last case ChooseNewTarget runs every frame until a bomb is chosen.
            if (m_TargetBomb != null)
            {
                if (!m_TargetBomb.CanBePickedUp())
                {
                    ChooseNewTarget();
                }
            }
            else if (LPlayer.CarriedBombs.Count > 0)
            {

                // Also covers ChooseNewTarget's early return when no opponent is alive, so it is
                // retried on the next frame.
                if (m_TargetPlayer == null || !m_TargetPlayer.IsAlive)
                {
                    ChooseNewTarget();
                }

                var throwAtPlayer = false;
                if (m_TargetPlayer != null && Vector3.Distance(cachedTransform.position, m_TargetPlayer.cachedTransform.position) < m_ThrowAtPlayerRange)
                {
                    throwAtPlayer = true;
                }

                var bomb = LPlayer.CarriedBombs.FirstOrDefault();
                // Example: with m_NextThrowTimeLeft at 2.0, a bomb with 1.5 s left triggers
                // presses even if the target is 10 units away, while one with 3 s left does so
                // only inside m_ThrowAtPlayerRange.
                if (bomb.GetLifetimeLeft() < m_NextThrowTimeLeft || throwAtPlayer)
                {
                    // Example: last press at 10.0 s with a 0.8 s interval means the next press can
                    // happen only after 10.8 s.
                    if (Time.time - m_LastButtonPressTimeStamp > m_TimeBeforeNextButtonPress)
                    {
                        m_TimeBeforeNextButtonPress = Random.Range(m_MinButtonPressInterval, m_MaxButtonPressInterval);
                        m_LastButtonPressTimeStamp = Time.time;

                        // Raised on the local bus with this player's Guid, wrapping the same
                        // ButtonDownMessage type that LockClientManager sends to the server for a
                        // human.
                        KNEvents.Instance.Raise(new LockButtonDownMessageEvent()
                        {
                            PlayerGuid = Player.Guid,
                            Message = new ButtonDownMessage()
                            {
                                ButtonId = 1
                            }
                        });
                    }

                }
            }
            else
            {
                ChooseNewTarget();
            }

            if(Time.time > m_ForceNewTargetTime)
            {
                ChooseNewTarget();
            }

            if (m_TargetBomb != null || m_TargetPlayer != null)
            {

                // The stamp is reset only in ChooseNewTarget, so the path is first rechecked 0.5 s
                // after a target is chosen and then every frame until the next retarget.
                if (Time.time - m_LastCanGoToCheckTimeStamp > 0.5f)
                {

                    var target = (m_TargetBomb != null)?m_TargetBomb.cachedTransform.position:m_TargetPlayer.cachedTransform.position;
 
                    if (!CanGoThere(target))
                    {
                        // Steering moves to a random point, but the bomb or player field stays set
                        // until the next ChooseNewTarget.
                        GoToRandomPoint(false);
                    }
                }
            }
            else if(m_SteerToTarget.Target == m_RandomTarget && !CanGoThere(m_RandomTarget.position))
            {
                // With no target and the random point blocked, fall back to the nearer of the
                // manager's top and bottom points.
                GoToDumbTarget();
            }
            else
            {
                // Keeps the current random point unless the AI is already within 1 unit of it.
                GoToRandomPoint(false);
            }

        }

        /// <summary>
        /// Clears both targets, then picks a random living opponent while carrying a bomb, or else
        /// the nearest pickable, reachable, active bomb for which AboutToExplode(4.0f) holds; it
        /// falls back to a random point when neither is found.
        /// </summary>
        private void ChooseNewTarget()
        {
            m_LastCanGoToCheckTimeStamp = Time.time;

            m_TargetBomb = null;
            m_TargetPlayer = null;

            if (LPlayer.CarriedBombs.Count > 0)
            {
                // Copies AlivePlayers, leaving out this AI's own player.
                var alivePlayers = new List<ServerPlayer>(LockSceneContext.PlayerManager.AlivePlayers).Where(p => p != Player).ToList();

                if(alivePlayers.Count == 0)
                {
                    return;
                }

                m_TargetPlayer = alivePlayers[Random.Range(0, alivePlayers.Count)];

                // If we can go to the player
                if (CanGoThere(m_TargetPlayer.transform.position))
                {
                    m_SteerToTarget.Target = m_TargetPlayer.transform;
                    m_SteerToTarget.TimeToNextPosition = Random.Range(0.25f, 2.0f);

                    m_NextThrowTimeLeft = Random.Range(1.0f, 3.0f);
                }
                else
                {
                    GoToRandomPoint(false);
                    m_TargetPlayer = null;
                }
            }
            else
            {

                var bombs = LockSceneContext.PoolManager.LockBombs;
                var availableBombs = bombs.Where(x => x.CanBePickedUp() && CanGoThere(x.transform.position) && x.AboutToExplode(4.0f) && x.cachedGameObject.activeSelf).ToList();

                if (availableBombs.Count > 0)
                {
                    // Nearest by straight-line distance from this AI.
                    var bomb = availableBombs.OrderBy(x => Vector3.Distance(x.transform.position, transform.position)).FirstOrDefault();

                    m_TargetBomb = bomb;

                    // If we can go to the bomb
                    if (CanGoThere(m_TargetBomb.transform.position))
                    {
                        m_SteerToTarget.Target = bomb.transform;
                        m_SteerToTarget.TimeToNextPosition = Random.Range(0.1f, 1.5f);
                    }
                    else // Else go random
                    {
                        GoToRandomPoint(false);
                        m_TargetBomb = null;
                    }

                }
                else
                {
                    GoToRandomPoint();
                }
            }

            m_ForceNewTargetTime = Time.time + Random.Range(1.0f, 5.0f);
        }

        /// <summary>
        /// Squared distances are compared, so dist &lt; 1.0 means within 1 unit of the nearer
        /// point; once there, a fresh random point is forced.
        /// </summary>
        private void GoToDumbTarget()
        {
            var topPos = LockSceneContext.SpecificAIManager.AITopPoint.position;
            var bottomPos = LockSceneContext.SpecificAIManager.AIBottomPoint.position;

            var topDist = Vector3.SqrMagnitude(topPos - cachedTransform.position);
            var bottomDist = Vector3.SqrMagnitude(bottomPos - cachedTransform.position);
            var dist = Mathf.Min(bottomDist, topDist);

            // On equal distances the bottom point is chosen.
            var target = topDist < bottomDist ? LockSceneContext.SpecificAIManager.AITopPoint : LockSceneContext.SpecificAIManager.AIBottomPoint;

            if(dist < 1.0f)
            {
                GoToRandomPoint(true);
            }
            else
            {
                m_SteerToTarget.Target = target;
                m_SteerToTarget.TimeToNextPosition = Random.Range(0.1f, 1.0f);
            }


        }

        private void GoToRandomPoint(bool forceNewTarget = false)
        {

            if (forceNewTarget)
            {
                // Moving the random target onto the AI makes the distance 0, so the loop below
                // must re-roll.
                m_RandomTarget.position = cachedTransform.position;
            }

            var it = 0;

            // Rolls until the point is at least 1 unit away, at most 11 tries; the last roll is
            // kept even if it is still too close.
            while(Vector3.SqrMagnitude(m_RandomTarget.position - cachedTransform.position) < 1.0f)
            {
                // insideUnitSphere flattened to y = 0 gives a ground-plane point within
                // MaxAllowedDistanceFromCenter of the world origin.
                var point = Random.insideUnitSphere * LockRules.Instance.MaxAllowedDistanceFromCenter;
                point.y = 0.0f;
                m_RandomTarget.position = point;

                it++;
                if(it > 10)
                {
                    break;
                }
            }

            m_SteerToTarget.Target = m_RandomTarget;
            m_SteerToTarget.TimeToNextPosition = Random.Range(0.1f, 0.5f);


        }

        /// <summary>
        /// Casts along m_SandbagLayer from 0.5 units behind the AI toward the flattened target, 1
        /// unit past it. Example: AI at (0,0,0) and target (3,5,4) becomes (3,0,4), distance 5, ray
        /// length 6; any hit returns false.
        /// </summary>
        private bool CanGoThere(Vector3 target)
        {
            target.y = 0.0f;
            m_DebugTarget = transform.position + transform.forward * -0.5f + (target - transform.position).normalized * (Vector3.Distance(transform.position, target) + 1.0f);

            if (Physics.Raycast(transform.position + transform.forward * -0.5f, (target - transform.position).normalized, Vector3.Distance(transform.position, target) + 1.0f, m_SandbagLayer))
            {
                m_DebugRayColor = Color.red;
                return false;
            }

                m_DebugRayColor = Color.green;
                return true;

        }
    }
}
