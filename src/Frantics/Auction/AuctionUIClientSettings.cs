/*
 * Asset type for the auction's client UI settings, adding nothing to its base.
 */
using Frantics.UIClient;
using UnityEngine;

namespace Frantics.Auction
{
    [CreateAssetMenu(menuName = "Frantics/Auction - Client UI Settings")]
    public class AuctionUIClientSettings : UIClientSettings
    {
    }
}
