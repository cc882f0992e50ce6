/*
 * Client-side auction state: the boost bytes, the coins available for bidding, the current bid and
 * the chosen stand, where -1 means no stand yet. Serialize and Deserialize only call the base, so
 * these four values do not pass through them here.
 */
using UnityEngine.Networking;
using System.Linq;

namespace Frantics.Auction
{
    public class AuctionClientState : UIClient.BaseClientState
    {
        public byte[] Boosts { get; set; }

        public int MoneyForBidding { get; set; }
        public int Bid { get; set; }
        public int SelectedStand { get; set; }

        public AuctionClientState()
        {
            Boosts = new byte[0];
            MoneyForBidding = 0;
            SelectedStand = -1;
            Bid = 0;
        }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);

            AuctionClientState bl = (AuctionClientState)s;

            // The array reference is assigned, not copied, so both states share the same Boosts
            // array.
            Boosts = bl.Boosts;
            MoneyForBidding = bl.MoneyForBidding;
            Bid = bl.Bid;
            SelectedStand = bl.SelectedStand;
        }

        public override bool IsEqual(SyncState s)
        {
            AuctionClientState otherState = (AuctionClientState)s;

            bool result = MoneyForBidding == otherState.MoneyForBidding && Bid == otherState.Bid && SelectedStand == otherState.SelectedStand;
            // The boost arrays are compared only when both are non-null. Null against {1,2}
            // therefore counts as equal if the other fields match.
            if (result && Boosts != null && otherState.Boosts != null)
            {
                result &= Boosts.SequenceEqual(otherState.Boosts);
            }

            return result && base.IsEqual(s);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
        }

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
        }
    }
}
