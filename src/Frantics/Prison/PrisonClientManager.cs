/*
 * Client-side manager for the Prison level. It creates a PrisonClientState and applies Prison
 * state-update messages to it by reading from the network reader. Local button presses and
 * releases go to the server as reliable ButtonDown and ButtonUp messages carrying the pressed
 * button's id. Subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;

namespace Frantics.Prison
{
    public class PrisonClientManager : BaseClientManager, IPrisonClientSceneContextInjector
    {
        /// <summary>
        /// Supplies the Prison-specific state object the base manager works with.
        /// </summary>
        protected override UIClient.BaseClientState InstantiateClientState()
        {
            return new PrisonClientState();
        }
        
        public PrisonClientSceneContext PrisonClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // Inject must run before any button event, because the send handlers read
            // PrisonClientSceneContext without a null check.
            this.Inject(gameObject);

            GalvoNor.KNEvents.Instance.AddListener<PrisonStateUpdateMessageEvent>(OnClientStateUpdated);
            GalvoNor.KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
            GalvoNor.KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonUpEvent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GalvoNor.KNEvents.Instance.RemoveListener<PrisonStateUpdateMessageEvent>(OnClientStateUpdated);
            GalvoNor.KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonDownEvent);
            GalvoNor.KNEvents.Instance.RemoveListener<OnButtonReleasedEvent>(OnButtonUpEvent);
        }

        private void OnClientStateUpdated(PrisonStateUpdateMessageEvent e)
        {
            // The message's network reader is handed to UpdateState, which reads the state from
            // it.
            UpdateState(e.NetworkReader);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            PrisonClientSceneContext.LevelNetworking.SendToServer(
                new ButtonDownMessage()
                {
                    ButtonId = e.ButtonID
                },
                NetworkSender.Channel.Reliable);
        }

        /// <summary>
        /// Sends a button-down with id 0 regardless of any input event.
        /// </summary>
        void DebugButtonDown()
        {
            PrisonClientSceneContext.LevelNetworking.SendToServer(
                new ButtonDownMessage()
                {
                    ButtonId = 0
                },
                NetworkSender.Channel.Reliable);
        }

        /// <summary>
        /// Mirrors the down handler, so the server receives a release with the same button id and
        /// on the same reliable channel.
        /// </summary>
        private void OnButtonUpEvent(OnButtonReleasedEvent e)
        {
            PrisonClientSceneContext.LevelNetworking.SendToServer(
                new ButtonUpMessage()
                {
                    ButtonId = e.ButtonID
                },
                NetworkSender.Channel.Reliable);
        }
    }
}
