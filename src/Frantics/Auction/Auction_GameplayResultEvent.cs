/*
 * Game result event that adds each winner's bid and stand, parallel to the winner indices.
 */
using Frantics.Core;
using GalvoNor;

namespace Frantics.Auction
{
    public class Auction_GameplayResultEvent : GameplayResultEvent
    {
        public int[] WinnersBid;
        public int[] WinnersStand;
    }
}
