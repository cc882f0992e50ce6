namespace Frantics.Auction
{
    using GalvoNor;

    /// <summary>
    /// Raised on the phone when the player confirms a bid on a stand (-1 means no stand);
    /// AuctionClientManager sends it to the server as a BidMessage.
    /// </summary>
    public class AuctionEvent_OnPlaceBidEvent : KNBaseEvent
    {
        public int bidValue;
        public int stand;
    }
}
