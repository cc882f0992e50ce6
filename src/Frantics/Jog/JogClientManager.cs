/*
 * Client-side manager for Jog that uses JogClientState as its state type, passes incoming state
 * update messages to UpdateState, and sends each finished swipe to the server. Both listeners and
 * the scene context are set up in Awake.
 */
using Frantics.UIClient;
using Frantics.Common;
using UnityEngine.Networking;
using GalvoNor;

namespace Frantics.Jog
{
    using SwipeFinished = GenericSwipeInput.SwipeFinished;

    public class JogClientManager : BaseClientManager, IJogClientSceneContextInjector
    {        
        public JogClientSceneContext JogClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState()
        {
            return new JogClientState();
        }

        #region MonoBehaviour functions

        protected override void Awake()
        {
            base.Awake();
            KNEvents.Instance.AddListener<JogStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<SwipeFinished>(OnSwipeFinished);
            // The injected context is used by OnSwipeFinished, so Inject must find a
            // JogClientSceneContext for swipes to be sent.
            this.Inject(cachedGameObject);
        }

        #endregion

        #region Event Handling
        void OnClientStateUpdated(JogStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }

        void OnSwipeFinished(SwipeFinished e)
        {
            // Swipes go on the reliable channel, so the server gets every one.
            this.JogClientSceneContext.Networking.SendToServer(new SwipeMessage { Swipe = e.Swipe }, NetworkSender.Channel.Reliable);            
        }
        #endregion
    }
}
