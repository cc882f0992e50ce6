/*
 * Client-side manager for the Chair level. It creates ChairClientState as its synced state and
 * relays events. Incoming state updates are applied through UpdateState, while launcher swipe
 * updates and button presses are sent to the server through the level networking. A final launch
 * also vibrates the device.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Chair
{
    public class ChairClientManager : BaseClientManager,
	    IChairClientSceneContextInjector
	{
	    public ChairClientSceneContext ChairClientSceneContext { get; set; }

        protected override UIClient.BaseClientState InstantiateClientState()
        {
            return new ChairClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            // These listeners are registered in Awake, but the context that sending depends on is
            // injected only in Start.
            GalvoNor.KNEvents.Instance.AddListener<ChairStateUpdateMessageEvent>(OnClientStateUpdated);
            GalvoNor.KNEvents.Instance.AddListener<ClientSwipeLauncher.LaunchUpdateEvent>(OnLaunchDataUpdated);
            GalvoNor.KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }
        protected override void Start()
        {
            base.Start();
            this.Inject(gameObject);
        }

        private void OnClientStateUpdated(ChairStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }

        private void OnLaunchDataUpdated(ClientSwipeLauncher.LaunchUpdateEvent e)
        {
            // Vibration fires only for the update that completes a launch, not for the
            // intermediate swipe updates.
            if (e.launchData.Launch)
            {
                Vibration.Vibrate(true);
            }

            this.ChairClientSceneContext.LevelNetworking.SendToServer(e.launchData);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            this.ChairClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = e.ButtonID });
        }
    }
}
