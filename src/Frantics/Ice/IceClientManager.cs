/*
 * Links the ice level's client to the server. Awake injects the scene context and subscribes to
 * state updates and button presses. Each state update clears the choice flag and passes its reader
 * to UpdateState, and each button press is forwarded to the server as a ButtonDownMessage.
 */
namespace Frantics.Ice
{
    using Frantics.Core;
	using Frantics.UIClient;
    using GalvoNor;
    using UnityEngine;
    using UnityEngine.Networking;

    public class IceClientManager : BaseClientManager, IIceClientSceneContextInjector
    {
        private bool b_PlayerChoiceSent;

        protected override BaseClientState InstantiateClientState()
        {
            return new IceClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            IceClientSceneContextInjector.Inject(this, gameObject);
			KNEvents.Instance.AddListener<IceStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }

        private void OnClientStateUpdated(IceStateUpdateMessageEvent e)
        {
			b_PlayerChoiceSent = false;
			UpdateState(e.NetworkReader);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            // Sent on the reliable channel so that a press is not dropped; the button id is passed
            // through unchanged.
            IceClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage
            {
                ButtonId = e.ButtonID
            }, NetworkSender.Channel.Reliable);
        }

        public IceClientSceneContext IceClientSceneContext
        {
            get;
            set;
        }
    }
}
