/*
 * Client-side manager that applies server state updates through the base UpdateState and sends
 * local swipe-launch and button input to the server on the reliable channel. Its client state is a
 * KingsClientState.
 */
using UnityEngine;

using GalvoNor;
using Frantics.UIClient;

namespace Frantics.Kings
{
    public class KingsClientManager : BaseClientManager, IKingsClientSceneContextInjector
    {

        public KingsClientSceneContext KingsClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState()
        {
            return new KingsClientState();
        }

        protected override void Awake()
        {
            base.Awake();

            // The context must be injected before any handler sends through LevelNetworking.
            KingsClientSceneContextInjector.Inject(this, gameObject);
            KNEvents.Instance.AddListener<KingsStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<ClientSwipeLauncher.LaunchUpdateEvent>(OnLaunchDataUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }

        void OnClientStateUpdated(KingsStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        
        }

        void OnLaunchDataUpdated(ClientSwipeLauncher.LaunchUpdateEvent e)
        {
            // Vibrates only on an actual launch, but every launch update is still sent.
            if (e.launchData.Launch)
                Vibration.Vibrate(true);


            // send to server
            KingsClientSceneContext.LevelNetworking.SendToServer(e.launchData, NetworkSender.Channel.Reliable);
        }
        void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            // Wraps the pressed button's id in a ButtonDownMessage.
            KingsClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
        }
    }
}
