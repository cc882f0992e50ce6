/*
 * Lock client manager: it supplies a LockClientState, hands each state update's NetworkReader to
 * UpdateState, and sends every local button press to the server as a ButtonDownMessage on the
 * reliable channel. Sends go through the scene context's LevelNetworking, which is injected before
 * the listeners are registered.
 */
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine.Networking;

namespace Frantics.Lock
{
    public class LockClientManager : BaseClientManager, ILockClientSceneContextInjector
    {
        protected override BaseClientState InstantiateClientState()
        {
            return new LockClientState();
        }


        public LockClientSceneContext LockClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<LockStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }

        private void OnClientStateUpdated(LockStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            LockClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage
            {
                ButtonId = e.ButtonID
            },NetworkSender.Channel.Reliable);
        }
    }
}
