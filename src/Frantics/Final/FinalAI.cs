/*
 * Drives a computer-controlled player in the final scene by raising the same input events a client
 * would send, tagged with this player's Guid. InitializeAI listens for state updates meant for
 * this player and registers an auction state and an action-button state. It also starts a jump
 * coroutine that restarts itself. In the auction state the AI bids all its coins after a short
 * pause. Entering the action-button state sets m_DoneBidding, and only then does Update choose
 * targets, send gyro axes toward a remembered target position and press button 1. RandomJump
 * presses the same button when its checks pass.
 */
using System;
using System.Collections;
using System.Linq;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.AI;
using Frantics.Auction;
using UnityEngine;

namespace Frantics.Final
{
    public class FinalAI : BaseAI, IFinalSceneContextInjector
    {
        [TooltipAttribute("Every n frames")]
        [SerializeField]
        private int UpdateTargetFrequence = 10;
        
        [SerializeField]
        private ServerPlayer m_Target;
        
        [SerializeField]
        private float m_ForgetDistance;
        [SerializeField]
        private Vector2 m_TimeToNextPosition, m_JumpCooldown, m_AttackDistance;

        /// <summary>
        /// One event is reused every frame; only its gravity axes change after InitializeAI sets
        /// PlayerGuid.
        /// </summary>
        private FinalGyroAxisMessageEvent m_GyroEvent = new FinalGyroAxisMessageEvent { Message = new GyroAxisMessage() };

        private float m_LastAttack = 0;
        
        private float m_LeftTimeToNextPosition;
        private Vector3 m_TargetPosition = new Vector3();
        private int m_MaxScore;
        private bool m_DoneBidding = false;
        
        private FinalPlayer m_FinalPlayer;

        public FinalPlayer FinalPlayer
        {
            get
            {
                if (m_FinalPlayer == null)
                {
                    m_FinalPlayer = (FinalPlayer) Player;
                }
                return m_FinalPlayer;
            }
        }
        
        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<FinalStateUpdateMessageEvent>(OnClientStateUpdated);
            CreateCoroutineState(FinalUIClientStates.AUCTION, null, OnEnterAuctionState, null);
            CreateState(UIClientStates.ACTION_BUTTON, null, OnFreeMovingEnter, null);
            StartCoroutine(RandomJump());
            m_GyroEvent.PlayerGuid = Player.Guid;
        }

        private void OnClientStateUpdated(FinalStateUpdateMessageEvent e)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // stale listener removes itself instead of touching a dead object.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<FinalStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }
            
            if (Player.Guid != e.PlayerGuid)
                return;

            SetClientState(e.Message);
        }

        public FinalSceneContext Final { get; set; }

        protected override void Update()
        {
            base.Update();
            
            if (!m_DoneBidding)
            {
                return;
            }
            
            if (!FinalPlayer.IsAlive || FinalPlayer.CurrentState != FinalPlayer.EPlayerState.FREE_MOVING || FinalPlayer.IsIncapacitated)
            {
                return;
            }
            
            // UpdateTargetFrequence must not be zero; with 10 the target is reviewed on frames 10,
            // 20, 30 and so on.
            if (Time.frameCount % UpdateTargetFrequence == 0)
            {
                ChooseTarget();
            }

            m_LeftTimeToNextPosition -= Time.deltaTime; 
            // The target position is only a snapshot, refreshed when the timer runs out, so the AI
            // reacts with a lag. With m_TimeToNextPosition (1, 3) and ReactionSpeed 80, the lerp
            // factor is 0.2, giving 1.4 s, and then 0.2 s is added or subtracted for 1.2 or 1.6 s.
            if (m_LeftTimeToNextPosition <= 0 && m_Target != null)
            {
                m_TargetPosition = m_Target.cachedTransform.position;
                m_LeftTimeToNextPosition =
                    Mathf.Lerp(m_TimeToNextPosition.x, m_TimeToNextPosition.y, ((100 - Personality.ReactionSpeed) / 100f));
                m_LeftTimeToNextPosition +=
                    ((UnityEngine.Random.value > 0.5f ? 1 : -1) * ((m_TimeToNextPosition.y - m_TimeToNextPosition.x) * 0.1f));
            }
            
            // This is the offset from the remembered position to the AI, and only its x and z
            // parts become the gyro axes.
            var maxSpeed = cachedTransform.position - m_TargetPosition;
            if (m_Target == null)
            {
                maxSpeed = Vector2.zero;
            }
            m_GyroEvent.Message.gravityX = maxSpeed.normalized.x;
            m_GyroEvent.Message.gravityY = maxSpeed.normalized.z;
            KNEvents.Instance.Raise(m_GyroEvent);

            // The extra 0.2 s gap also counts presses made by RandomJump, which updates
            // m_LastAttack too.
            if (maxSpeed.magnitude >= UnityEngine.Random.Range(m_AttackDistance.x, m_AttackDistance.y) && m_LastAttack + 0.2f < Time.time && m_ClientState.ActionButtonInteractable && m_DoneBidding)
            {
                m_LastAttack = Time.time;
                KNEvents.Instance.Raise(new FinalButtonDownMessageEvent
                {
                    PlayerGuid = Player.Guid,
                    Message = new ButtonDownMessage
                    {
                        ButtonId = 1
                    }
                });
            }
        }
        
        /// <summary>
        /// When a target is held, this call only drops it, either because it died or because it
        /// reached m_ForgetDistance. A replacement is picked on a later check.
        /// </summary>
        private void ChooseTarget()
        {
            if (m_Target != null)
            {
                if (!m_Target.IsAlive)
                {
                    m_Target = null;
                }
                else
                {
                    if (Vector3.Distance(m_Target.transform.position, Player.transform.position) >= m_ForgetDistance)
                    {
                        m_Target = null;
                    }
                }
            }
            else
            {
                var potentialTargets = Final.PlayerManager.Players.ToList();
                var targets = potentialTargets.Where(p => p.Guid != Player.Guid && p.IsAlive).ToList();
                if (targets.Count == 0)
                {
                    m_TargetPosition = Vector3.zero;
                    return;
                }
			
                m_MaxScore = targets.Max(p => p.PlayerData.PointsCount);
                // Random.Range with ints excludes the upper bound, so each of the three strategies
                // is picked with equal odds.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        var targetsWithMaxScore = targets.Where(p => p.PlayerData.PointsCount == m_MaxScore).ToList();
                        // If several players share the top score, the one that comes first in the
                        // list wins.
                        m_Target = targetsWithMaxScore[0];
                        break;
                    case 1:
                        var minDist = (Player.transform.position - targets[0].transform.position).sqrMagnitude;
                        var indexClosestPlayer = targets[0];
                        for (int i = 1; i < targets.Count; i++)
                        {
                            var dist = (Player.transform.position - targets[i].transform.position).sqrMagnitude;
                            // A strict comparison keeps the earlier player on ties. Squared
                            // distances avoid square roots without changing the ordering.
                            if (dist < minDist)
                            {
                                minDist = dist;
                                indexClosestPlayer = targets[i];
                            }
                        }
                        m_Target = indexClosestPlayer;
                        break;
                    case 2:
                        m_Target = targets[UnityEngine.Random.Range(0, targets.Count)];
                        break;
                }
            }
        }

        private  IEnumerator RandomJump()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(m_JumpCooldown.x, m_JumpCooldown.y));

            if (m_ClientState.ActionButtonInteractable && m_DoneBidding && FinalPlayer != null && FinalPlayer.CurrentState == FinalPlayer.EPlayerState.FREE_MOVING)
            {
                m_LastAttack = Time.time;
                KNEvents.Instance.Raise(new FinalButtonDownMessageEvent
                {
                    PlayerGuid = Player.Guid,
                    Message = new ButtonDownMessage
                    {
                        ButtonId = 1
                    }
                });
            }

            // Each run ends by starting a fresh coroutine rather than looping, so the cycle keeps
            // going while the component runs coroutines.
            StartCoroutine(RandomJump());
        }
        
        private IEnumerator OnEnterAuctionState(FSMState fromState)
        {
            // The float overload of Random.Range makes the bid pause a value from 2 to 4 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
            
            // The cast assumes the client state received during the auction is a FinalClientState.
            FinalClientState auctionState = (FinalClientState)m_ClientState;
            int coinsAmount = auctionState.CoinsCount;

            KNEvents.Instance.Raise(new BidMessageEvent
            {
                PlayerGuid = Player.Guid,
                Message = new BidMessage
                {
                    BidValue = coinsAmount,
                    SelectedStand = UnityEngine.Random.Range(0, 4)
                }
            });
        }

        private void OnFreeMovingEnter(FSMState fromState)
        {
            m_DoneBidding = true;
        }
    }
}
