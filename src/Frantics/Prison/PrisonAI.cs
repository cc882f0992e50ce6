using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.AI;
using System;
using System.Collections;

using Debug = UnityDBG.D;

using UnityEngine;

namespace Frantics.Prison
{
    public class PrisonAI : BaseAI, IPrisonSceneContextInjector
    {
        private FSMState m_CustomState;
        private FSMState m_ActionButtonState;

        public PrisonSceneContext PrisonSceneContext { get; set; }

        protected override void InitializeAI()
        {
            base.InitializeAI();
            
            this.Inject(gameObject);
            // The custom state has no callbacks, so the AI is idle in it.
            m_CustomState = CreateState(PrisonUIClientStates.CUSTOM_STATE, null, null, null);
            m_ActionButtonState = CreateCoroutineState(UIClientStates.ACTION_BUTTON, OnActionButtonUpdate, OnActionButtonEnter, null);

            KNEvents.Instance.AddListener<PrisonStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<PrisonGameState.TriggerAnticipation>(OnFoxTriggerAnticipation);
        }

        private void OnClientStateUpdated(PrisonStateUpdateMessageEvent e)
        {
            // Unity's overloaded check is true once this object is destroyed. The handler then
            // unsubscribes itself instead of touching a dead object.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<PrisonStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            // Every AI receives every state message, so each one ignores messages for other guids.
            if (Player.Guid != e.PlayerGuid)
            {
                return;
            }

            SetClientState(e.Message);
        }

        bool m_WillGoForCrowns;
        float m_ReleaseTime;

        /// <summary>
        /// The press is raised locally as a button-down event with the AI's guid, one second after
        /// entering the state.
        /// </summary>
        private IEnumerator OnActionButtonEnter(FSMState fromState)
        {
            yield return new WaitForSeconds(1.0f);

            KNEvents.Instance.Raise(new PrisonButtonDownMessageEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new ButtonDownMessage()
                {
                    ButtonId = 1
                }
            });
        }        

        private void OnFoxTriggerAnticipation(PrisonGameState.TriggerAnticipation e)
        {
            if (CurrentState != null && CurrentState == UIClientStates.ACTION_BUTTON)
            {
                // For example, with AIGreedFactor 0.3 about 30% of rolls choose to release.
                // Without a release, the button stays held.
                m_WillGoForCrowns = UnityEngine.Random.value < this.PrisonSceneContext.PrisonRules.AIGreedFactor;

                if (m_WillGoForCrowns)
                {
                    // Random.Range on floats includes both ends, so with CountdownDelay 5 the
                    // release comes 3 to 5 seconds after the event.
                    m_ReleaseTime = Time.time + UnityEngine.Random.Range(PrisonRules.Instance.CountdownDelay - 2, PrisonRules.Instance.CountdownDelay);
                }
            }
        }

        /// <summary>
        /// Runs each update while in the action-button state. Clearing the flag makes the release
        /// fire only once per roll.
        /// </summary>
        private void OnActionButtonUpdate()
        {
            if (m_WillGoForCrowns && Time.time > m_ReleaseTime)
            {
                KNEvents.Instance.Raise(new PrisonButtonUpMessageEvent()
                {
                    PlayerGuid = Player.Guid,
                    Message = new ButtonUpMessage()
                    {
                        ButtonId = 1
                    }
                });

                m_WillGoForCrowns = false;
            }
        }        
    }
}
