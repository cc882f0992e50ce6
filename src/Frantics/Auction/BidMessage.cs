/*
 * Level network message carrying a bid amount and a chosen stand, both written as packed unsigned
 * integers.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Frantics.Auction
{
    public class BidMessage : LevelMessage
    {
        public int BidValue;
        public int SelectedStand;

        public override void Serialize(NetworkWriter writer)
        {
            // In an unchecked context -1 casts to 4294967295 and back to -1, so the no-stand value
            // survives the round trip.
            writer.WritePackedUInt32((uint) BidValue);
            writer.WritePackedUInt32((uint) SelectedStand);

        }

        public override void Deserialize(NetworkReader reader)
        {
            BidValue = (int) reader.ReadPackedUInt32();
            SelectedStand = (int) reader.ReadPackedUInt32();

        }

    }
}
