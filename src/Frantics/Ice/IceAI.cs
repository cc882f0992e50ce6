/*
 * Drives a computer-controlled ice player by raising gyro and button-down events tagged with its
 * player's Guid. Each frame, Update keeps or picks a living opponent with the highest score. It
 * refreshes the point it aims at on a randomized timer scaled by reaction speed, then raises a
 * gyro message pointing from that point toward the AI. A self-restarting coroutine started in
 * InitializeAI presses button 1 after random cooldowns. State updates for this player are passed
 * to SetClientState, and a press only happens when m_ClientState reports the action button as
 * interactable.
 */
namespace Frantics.Ice
{
    using Core;
    using GalvoNor;
    using PlayerComponents;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class IceAI : GalvoNor.AI.BaseAI, IIceSceneContextInjector
    {
        /// <summary>
        /// One event object is reused every frame; only its gravity fields change, and its
        /// PlayerGuid is filled once in InitializeAI.
        /// </summary>
        private IceGyroAxisMessageEvent m_GyroEvent;
        private float m_LeftTimeToNextPosition;
        private int m_MaxScore;
        [SerializeField]
        private ServerPlayer m_Target;
        [SerializeField]
        private Vector2 m_TimeToNextPosition, m_JumpCooldown, m_StackJumpMultiplier;
        private Vector3 m_TargetPosition;

        public IceAI()
        {
            // These defaults are overwritten by any values serialized in the inspector.
            m_StackJumpMultiplier = new Vector2(2f, 1f);
            m_GyroEvent = new IceGyroAxisMessageEvent();
            m_GyroEvent.Message = new GyroAxisMessage();
        }


        public IceSceneContext IceSceneContext { get; set; }

        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<IceStateUpdateMessageEvent>(OnClientStateUpdated);
            StartCoroutine(RandomJump());
            m_GyroEvent.PlayerGuid = Player.Guid;
        }

        private void OnClientStateUpdated(IceStateUpdateMessageEvent e)
        {
            // Unity's overloaded equality reports a destroyed component as null, so a handler
            // still registered after destruction unsubscribes itself instead of touching the dead
            // object.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<IceStateUpdateMessageEvent>(OnClientStateUpdated);
            }
            else if (Player.Guid == e.PlayerGuid)
            {
                SetClientState(e.Message);
            }
        }

        protected override void Update()
        {
            base.Update();
            ChooseTarget();
            // The timer starts at zero, so the first frame that has a target samples its position
            // at once.
            m_LeftTimeToNextPosition -= Time.deltaTime;
            if ((m_LeftTimeToNextPosition <= 0f) && (m_Target != null))
            {
                m_TargetPosition = m_Target.cachedTransform.position;
                // Higher ReactionSpeed gives shorter retarget intervals. With m_TimeToNextPosition
                // (1, 3) and ReactionSpeed 80, t is 0.2 and the wait is 1.4 s; Lerp clamps t, so
                // speeds outside 0..100 stay within the range.
                m_LeftTimeToNextPosition = Mathf.Lerp(m_TimeToNextPosition.x, m_TimeToNextPosition.y, (100 - Personality.ReactionSpeed) / 100f);
                // Adds jitter of plus or minus a tenth of the range width, so the example above
                // becomes 1.2 or 1.6 s.
                m_LeftTimeToNextPosition += ((UnityEngine.Random.value > 0.5f) ? ((float)1) : ((float)-1)) * ((m_TimeToNextPosition.y - m_TimeToNextPosition.x) * 0.1f);
            }
            // Points from the remembered target position toward the AI, and only x and z are sent.
            // A near-zero vector normalizes to zero, so no tilt is sent while the AI stands on
            // that point.
            Vector3 vector = cachedTransform.position - m_TargetPosition;
            m_GyroEvent.Message.gravityX = vector.normalized.x;
            m_GyroEvent.Message.gravityY = vector.normalized.z;
            KNEvents.Instance.Raise(m_GyroEvent);
        }

        private void ChooseTarget()
        {
            // A dead target is dropped here, and a new one is only picked on the next frame's
            // call, so the aim point keeps its last value for a frame.
            if (m_Target != null)
            {
                if (!m_Target.IsAlive)
                {
                    m_Target = null;
                }
            }
            else
            {
                List<ServerPlayer> players = IceSceneContext.PlayerManager.Players.ToList();
                List<ServerPlayer> livingOpponents = (from p in players
                                                      where p.Guid != Player.Guid && p.IsAlive
                                                      select p).ToList();
                if (livingOpponents.Count == 0)
                {
                    // With no living opponent, the AI aims at the world origin.
                    m_TargetPosition = Vector3.zero;
                }
                else
                {
                    m_MaxScore = (from p in livingOpponents
                                  select p.PlayerData.PointsCount).Max();
                    List<ServerPlayer> topScorers = (from p in livingOpponents
                                                     where p.PlayerData.PointsCount == m_MaxScore
                                                     select p).ToList();
                    // Ties at the top score are broken at random. The int overload excludes the
                    // upper bound, so every index is valid.
                    m_Target = topScorers[UnityEngine.Random.Range(0, topScorers.Count)];
                }
            }
        }

        private IEnumerator RandomJump()
        {
            // The float overload of Random.Range can return either bound of m_JumpCooldown.
            float delay = UnityEngine.Random.Range(m_JumpCooldown.x, m_JumpCooldown.y);
            D.GameLog("Start Delay for next jump: " + Player.AvatarInfo.name + " | Delay: " + delay, null);
            yield return new WaitForSeconds(delay);
            if (((IcePlayer)this.Player).CurrentStackState == IcePlayer.StackState.OnPlayer)
            {
                // While stacked on another player, a second wait is added with the cooldown bounds
                // scaled separately: cooldown (1, 3) and multiplier (2, 1) give 2 to 3 s.
                delay = UnityEngine.Random.Range((float)(m_JumpCooldown.x * m_StackJumpMultiplier.x), (float)(m_JumpCooldown.y * m_StackJumpMultiplier.y));
                D.GameLog("Start Delay for next jump while stacked: " + Player.AvatarInfo.name + " | Delay: " + delay, null);
                yield return new WaitForSeconds(delay);
            }
            // The press is skipped, not queued, when the latest state marks the action button as
            // not interactable.
            if (m_ClientState.ActionButtonInteractable)
            {
                KNEvents.Instance.Raise(new IceButtonDownMessageEvent
                {
                    PlayerGuid = base.Player.Guid,
                    Message = new ButtonDownMessage
                    {
                        ButtonId = 1
                    }
                });
            }
            // Starting a fresh copy keeps one press cycle running until Unity stops this
            // component's coroutines.
            StartCoroutine(RandomJump());
        }
    }
}
