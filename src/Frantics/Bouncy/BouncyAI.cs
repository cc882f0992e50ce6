/*
 * Drives a computer-controlled player in the Bouncy level by steering toward a random living
 * opponent and pressing the action button at random intervals. InitializeAI registers one state
 * for the action-button client state. Its enter callback sets up steering and the first press
 * time, and its update callback retargets and presses. Incoming state messages are matched by
 * player Guid and applied to the client state, so ActionButtonInteractable reflects what the
 * server sent. BouncySceneContext is filled by Inject and must be set before a target is chosen.
 */
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.AI;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyAI : BaseAI, IBouncySceneContextInjector
    {
        public BouncySceneContext BouncySceneContext { get; set; }

        private AIGyroMovement m_GyroMovement;
        private AISteerToTarget m_SteerToTarget;    
        private ServerPlayer m_Target;
        private float m_LastButtonPressTimeStamp;
        private float m_TimeBeforeNextButtonPress;
        [SerializeField]
        private float m_MinButtonPressInterval;
        [SerializeField]
        private float m_MaxButtonPressInterval;

        protected override void InitializeAI()
        {
            base.InitializeAI();

            // Fills BouncySceneContext from the scene hierarchy; ChooseNewTarget reads its
            // PlayerManager.
            this.Inject(gameObject);

            CreateState(UIClientStates.ACTION_BUTTON, OnGameplayStateUpdate, OnGameplayEnter, null);

            KNEvents.Instance.AddListener<BouncyStateUpdateMessageEvent>(OnClientStateUpdated);

           
            m_GyroMovement = GetComponent<AIGyroMovement>();
            m_GyroMovement.Initialize(new BouncyGyroAxisMessageEvent{Message = new GyroAxisMessage()});
        }

        private void OnClientStateUpdated(BouncyStateUpdateMessageEvent e)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // destroyed AI removes its own listener on the next message instead of handling it.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<BouncyStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            if (Player.Guid != e.PlayerGuid)
            {
                return;
            }
            SetClientState(e.Message);
        }

        private void OnGameplayEnter(FSMState from)
        {
            m_SteerToTarget = GetComponent<AISteerToTarget>();

            ChooseNewTarget();
            m_TimeBeforeNextButtonPress =
                Random.Range(m_MinButtonPressInterval, m_MaxButtonPressInterval);
            m_LastButtonPressTimeStamp = Time.time;
        }

        private void OnGameplayStateUpdate()
        {
            // This runs on every update, so the target and the steering component's
            // TimeToNextPosition are re-rolled on each call, not only on entry.
            ChooseNewTarget();
            if (m_SteerToTarget != null)
            {
                m_SteerToTarget.Target = m_Target != null ? m_Target.cachedTransform : null;
            }

            // Example: with min 1 and max 3 and a roll of 2, the press fires on the first update
            // more than 2 seconds after the last one.
            if (Time.time - m_LastButtonPressTimeStamp > m_TimeBeforeNextButtonPress)
            {
                // The timestamp is only reset when a press is sent, so while the button is not
                // interactable the press fires on the first update where it becomes so.
                if (Player.BaseClientState.ActionButtonInteractable)
                {
                    m_TimeBeforeNextButtonPress =
                        Random.Range(m_MinButtonPressInterval, m_MaxButtonPressInterval);
                    m_LastButtonPressTimeStamp = Time.time;
                    KNEvents.Instance.Raise(new BouncyButtonDownMessageEvent
                    {
                        PlayerGuid = Player.Guid,
                        Message = new ButtonDownMessage
                        {
                            ButtonId = 1
                        }
                    });
                }

            }
        }

        private void ChooseNewTarget()
        {
            var players = new System.Collections.Generic.List<ServerPlayer>(
                BouncySceneContext.PlayerManager.AlivePlayers);
            // Removing its own player keeps the AI from targeting itself; the list is a copy, so
            // AlivePlayers is not altered.
            if (players.Contains(Player))
            {
                players.Remove(Player);
            }

            if (players.Count > 0)
            {
                // The integer overload of Random.Range excludes the maximum, so the index is
                // always within the list.
                m_Target = players[Random.Range(0, players.Count)];
            }
            else
            {
                m_Target = null;
            }

            if (m_SteerToTarget != null)
            {
                m_SteerToTarget.TimeToNextPosition =
                    Random.Range(1f, 5f);
            }
        }
    }
}
