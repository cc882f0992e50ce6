/*
 * Client-side manager for the Heavy level. It supplies a HeavyClientState and finds the client
 * scene context in its parents. It feeds state-update network events into UpdateState and sends
 * each button press to the server.
 */
using UnityEngine;
using UnityEngine.Networking;

using Frantics.UIClient;

using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyClientManager : BaseClientManager, IHeavyClientSceneContextInjector
    {
        public HeavyClientSceneContext HeavyClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState()
        {
            return new HeavyClientState();
        }

        protected override void Awake()
        {
            base.Awake();

            // Must run before any button event arrives, because OnButtonDownEvent goes through the
            // injected context.
            HeavyClientSceneContextInjector.Inject(this, gameObject);

            // Both listeners are added in Awake and removed in OnDestroy.
            KNEvents.Instance.AddListener<HeavyStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<HeavyStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }

        private void OnClientStateUpdated(HeavyStateUpdateMessageEvent e)
        {
            // The event carries the raw reader, and the base class decodes the state from it.
            UpdateState(e.NetworkReader);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            // Sends the pressed button's id to the server on the reliable channel.
            HeavyClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage() {ButtonId = e.ButtonID}, NetworkSender.Channel.Reliable);
        }
    }
}
