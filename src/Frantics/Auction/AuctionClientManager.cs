/*
 * Client-side auction manager. It uses AuctionClientState as its state, applies server state
 * updates that arrive as events, and forwards locally placed bids to the server as BidMessages on
 * the reliable channel. Listeners are added in Awake after context injection and removed in
 * OnDestroy, so the handlers run only while the object exists.
 */
using UnityEngine;
using UnityEngine.Networking;
using GalvoNor;
using Frantics.UIClient;

namespace Frantics.Auction
{
    public class AuctionClientManager : BaseClientManager, IAuctionClientSceneContextInjector
    {
        public AuctionClientSceneContext AuctionClientSceneContext { get; set; }

        protected override BaseClientState InstantiateClientState()
        {
            return new AuctionClientState();
        }

        protected override void Awake()
        {
            base.Awake();

            // Injection comes first because PlayerPlacedBid reads
            // AuctionClientSceneContext.Networking. If no context is found, that property stays
            // null and sending a bid throws NullReferenceException.
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<AuctionStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<AuctionEvent_OnPlaceBidEvent>(PlayerPlacedBid);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<AuctionStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.RemoveListener<AuctionEvent_OnPlaceBidEvent>(PlayerPlacedBid);
        }

        private void OnClientStateUpdated(AuctionStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }
        
        private void PlayerPlacedBid(AuctionEvent_OnPlaceBidEvent onPlaceBidEvent)
        {
            AuctionClientSceneContext.Networking.SendToServer(new BidMessage
            {
                BidValue = onPlaceBidEvent.bidValue,
                SelectedStand = onPlaceBidEvent.stand
            }, NetworkSender.Channel.Reliable);
        }
    }
}
