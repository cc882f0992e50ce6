/*
 * Byte-backed auction UI client state ids, numbered from 22 upward.
 */
namespace Frantics.Auction
{
    public enum AuctionUIClientStates : byte
    {
        AUCTION = 22,
        BID_ITEM = 23,
        WIN = 24,
        LOSE = 25
    }
}
