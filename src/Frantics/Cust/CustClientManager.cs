/*
 * Client-side manager for the Cust scene that finds its scene context on wake and applies each
 * Cust state update message to the client state.
 */
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine.Networking;

namespace Frantics.Cust
{
    public class CustClientManager : BaseClientManager, ICustClientSceneContextInjector
    {
        public CustClientSceneContext CustClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState() => new CustClientState();

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
            KNEvents.Instance.AddListener<CustStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        /// <summary>
        /// The message's network reader is passed to the base UpdateState, which reads it into the
        /// client state.
        /// </summary>
        private void OnClientStateUpdated(CustStateUpdateMessageEvent e) => UpdateState(e.NetworkReader);
    }
}
