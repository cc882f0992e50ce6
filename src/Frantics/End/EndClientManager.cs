/*
 * Client-side manager for the End scene: it supplies EndClientState as its state object, injects
 * the End client context, and applies each EndStateUpdateMessageEvent by passing its NetworkReader
 * to UpdateState. The listener is added in Awake and removed in OnDestroy, so updates are handled
 * only while the object exists.
 */
using Frantics.UIClient;

using UnityEngine.Networking;

using LansaRex;
using GalvoNor;
using Frantics.PlayerComponents;
using Frantics.UI;

namespace Frantics.End
{
    public class EndClientManager : BaseClientManager, IEndClientSceneContextInjector
    {
        public EndClientSceneContext EndClientSceneContext { get; set; }

        protected override Frantics.UIClient.BaseClientState InstantiateClientState()
        {
            return new EndClientState();
        }

        protected override void Awake()
        {
            base.Awake();

            // Runs after base.Awake; if no parent context exists, EndClientSceneContext stays null
            // and only a warning is logged.
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<EndStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<EndStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        private void OnClientStateUpdated(EndStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }
    }
}
