/*
 * Scene context that reports the level name "AuctionBC".
 */
namespace Frantics.Auction
{
    public class AuctionBCSceneContext : AuctionSceneContext
    {
        public override string LevelName { get { return "AuctionBC"; } }
    }
}
