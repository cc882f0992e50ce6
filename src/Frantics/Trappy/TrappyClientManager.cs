/*
 * Connects the Trappy client to the server through the event bus. State-update events feed the
 * base client state, and the swipe, trap-placement and turn-state events raised by the UI are
 * forwarded to the level networking. Awake runs the base setup and the context injection before
 * registering listeners, because every handler reaches the networking through the injected
 * context.
 */
using static Frantics.Common.GenericSwipeInput;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;

namespace Frantics.Trappy
{
    public class TrappyClientManager : BaseClientManager, ITrappyClientSceneContextInjector
    {
        public TrappyClientSceneContext TrappyClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState()
        {
            // Gives the base manager a Trappy-typed state, which the client UI later casts to read
            // the board data.
            return new TrappyClientState();
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<TrappyStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<SwipeFinished>(OnSwipeFinished);
            KNEvents.Instance.AddListener<Trappy_SendTrapPosition>(OnSendTrapPosition);
            KNEvents.Instance.AddListener<Trappy_ChangeTurnStateEvent>(OnSendTurnState);
        }
        
        private void OnClientStateUpdated(TrappyStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }
        
        private void OnSendTrapPosition(Trappy_SendTrapPosition e)
        {
            TrappyClientSceneContext.Networking.SendTrapPositionToServer(e.X, e.Y, e.TrapType);
        }
        
        private void OnSendTurnState(Trappy_ChangeTurnStateEvent e)
        {
            TrappyClientSceneContext.Networking.SendTurnStateToServer(e.StateNumber);
        }
        
        private void OnSwipeFinished(SwipeFinished e)
        {
            TrappyClientSceneContext.Networking.SendToServer(new global::SwipeMessage()
            {
                Swipe = e.Swipe
            });
        }
    }
}
