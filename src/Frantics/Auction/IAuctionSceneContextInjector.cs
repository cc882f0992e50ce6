/*
 * Exposes a settable auction scene context for an injector to assign.
 */
using Frantics;

namespace Frantics.Auction
{
    public interface IAuctionSceneContextInjector
    {
        AuctionSceneContext AuctionSceneContext { get; set; }
    }
}
