/*
 * Network event type delivering a received BidMessage to local listeners.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Frantics.Auction
{
    public class BidMessageEvent : NetworkEvent<BidMessage>
    {
    }
}
