/*
 * Client scene context that reports the level name "AuctionBC".
 */
namespace Frantics.Auction
{
    public class AuctionBCClientSceneContext : AuctionClientSceneContext
    {
        public override string LevelName { get { return "AuctionBC"; } }
    }
}
