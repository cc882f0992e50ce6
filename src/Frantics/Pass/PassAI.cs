/*
 * Drives a Pass player without input. It copies the client state messages addressed to its own
 * player, and while in the ACTION_BUTTON state it sometimes raises a button-down event for button
 * 1, as a human pressing the button would.
 */
using GalvoNor;
using GalvoNor.AI;
using UnityEngine;

namespace Frantics.Pass
{
    public class PassAI : BaseAI, IPassSceneContextInjector
    {
        public PassServerSceneContext PassSceneContext { get; set; }

        /// <summary>
        /// This is a chance per frame, so timing depends on frame rate. At 0.05 and 60 fps a pass
        /// comes after about 20 frames on average, roughly a third of a second.
        /// </summary>
        [SerializeField] private float m_PassChanceEachFrame = 0.05f;

        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);
            CreateState(Frantics.UIClient.UIClientStates.ACTION_BUTTON, OnGameplayUpdate, OnGameplayEnter);
            KNEvents.Instance.AddListener<PassStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        private void OnGameplayEnter(FSMState from)
        {
        }

        private void OnGameplayUpdate()
        {
            if(m_ClientState.ActionButtonInteractable && Random.value < m_PassChanceEachFrame)
            {
                KNEvents.Instance.Raise(new PassButtonDownMessageEvent
                {
                    PlayerGuid = Player.Guid,
                    Message = new ButtonDownMessage { ButtonId = 1 }
                });
            }
        }

        private void OnClientStateUpdated(PassStateUpdateMessageEvent e)
        {
            // A destroyed Unity object compares equal to null. The handler then unsubscribes
            // itself instead of touching a dead component.
            if(this == null)
            {
                KNEvents.Instance.RemoveListener<PassStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            // State updates meant for other players are ignored.
            if(Player.Guid != e.PlayerGuid)
            {
                return;
            }

            SetClientState(e.Message);
        }
    }
}
