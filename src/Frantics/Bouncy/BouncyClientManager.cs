/*
 * Acts as the client-side bridge for the Bouncy level. Local button presses go to the server as
 * reliable ButtonDownMessages, and state update messages are fed into the base class's client
 * state, which is created as a BouncyClientState. Listeners added in Awake are removed in
 * OnDestroy, so a destroyed manager receives no events.
 */
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;

namespace Frantics.Bouncy
{
    public class BouncyClientManager : BaseClientManager, IBouncyClientSceneContextInjector
    {
        public BouncyClientSceneContext BouncyClientSceneContext { get; set; }

        private bool m_PlayerChoiceSent;

        protected override BaseClientState InstantiateClientState()
        {
            return new BouncyClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
            KNEvents.Instance.AddListener<BouncyStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonDownEvent);
            KNEvents.Instance.RemoveListener<BouncyStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            // The reliable channel ensures a press is delivered rather than dropped.
            BouncyClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
        }

        private void OnClientStateUpdated(BouncyStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }
    }
}
