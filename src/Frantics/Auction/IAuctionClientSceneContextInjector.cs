/*
 * Exposes a settable auction client scene context for an injector to assign.
 */
using Frantics;

namespace Frantics.Auction
{
    public interface IAuctionClientSceneContextInjector
    {
        AuctionClientSceneContext AuctionClientSceneContext { get; set; }
    }
}
