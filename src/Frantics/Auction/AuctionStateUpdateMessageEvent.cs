/*
 * Network event type carrying an AuctionClientState sync message.
 */
namespace Frantics.Auction
{
    public class AuctionStateUpdateMessageEvent : NetworkEvent<AuctionClientState>
    {
    }
}
