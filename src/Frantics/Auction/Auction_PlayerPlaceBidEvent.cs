/*
 * Local event raised by AuctionPlayer after a bid passes its checks, holding sender, player ID,
 * bid amount and stand, with -1 meaning no stand.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Auction
{
    public class Auction_PlayerPlaceBidEvent : KNBaseEvent
    {
        public int PlayerId;
        public int Stand;
        public int Amount;

        public Auction_PlayerPlaceBidEvent(
            GameObject sender, int playerId, int bidValue, int stand)
        {
            this.sender = sender;
            PlayerId = playerId;
            Stand = stand;
            Amount = bidValue;
        }
    }
}
