using Frantics.Core;
using Frantics.Auction;

namespace Frantics.Final
{
    /// <summary>
    /// Registers the final level's messages: the client state, the phone's tilt and action button,
    /// and the bids of the auction, all keyed by LevelId.
    /// </summary>
    public class FinalNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            // Base registration first so the shared level messages stay registered alongside the
            // final ones.
            base.RegisterMessages();

            // Only the client state is delivered while paused; the input messages are not.
            NetworkSender.Instance.RegisterMessage<FinalClientState , FinalStateUpdateMessageEvent>(LevelId, true );
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage  , FinalGyroAxisMessageEvent   >(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, FinalButtonDownMessageEvent >(LevelId, false);
            NetworkSender.Instance.RegisterMessage<BidMessage       , BidMessageEvent             >(LevelId);
        }
    }
}
