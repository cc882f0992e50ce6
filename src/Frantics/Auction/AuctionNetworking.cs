/*
 * Adds the auction's client-state and bid message types under this level's ID, after the base
 * level registrations.
 */
using Frantics.Core;

namespace Frantics.Auction
{
    public class AuctionNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage<AuctionClientState, AuctionStateUpdateMessageEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<BidMessage, BidMessageEvent>(LevelId);
        }
    }
}
