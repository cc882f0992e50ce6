/*
 * Client side of the Pass scene. It supplies PassClientState as the state object and feeds it from
 * the network reader on each state update event. Local button press and release events go to the
 * server as ButtonDown and ButtonUp messages that carry the same button id.
 */
using GalvoNor;
using Frantics.UIClient;

namespace Frantics.Pass
{
    public class PassClientManager : BaseClientManager, IPassClientSceneContextInjector
    {
        public PassClientSceneContext PassClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState()
        {
            return new PassClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            // Injection must come before the button handlers run, because they reach the server
            // through PassClientSceneContext.LevelNetworking.
            PassClientSceneContextInjector.Inject(this, gameObject);
            KNEvents.Instance.AddListener<PassStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
            KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonUpEvent);
        }

        private void OnClientStateUpdated(PassStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
		{
			PassClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = e.ButtonID });
		}

        private void OnButtonUpEvent(OnButtonReleasedEvent e)
        {
			 PassClientSceneContext.LevelNetworking.SendToServer(new ButtonUpMessage { ButtonId = e.ButtonID });
        }

        /// <summary>
        /// Sends button id 0, while PassAI raises id 1 for its pass.
        /// </summary>
        private void DebugButtonDown()
        {
            PassClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = 0 });
        }
    }
}
