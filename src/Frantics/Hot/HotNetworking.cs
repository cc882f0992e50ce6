using Frantics.Core;

namespace Frantics.Hot
{
    public class HotStateUpdateMessageEvent : NetworkEvent<HotClientState> { }

    public class HotButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> { }

    public class HotButtonUpMessageEvent : NetworkEvent<ButtonUpMessage> { }

    public class HotGiftPartRequestEvent : NetworkEvent<GiftPartRequestMessage> { }

    public class HotNetworking : LevelNetworking
    {
        /// <summary>
        /// Registers the Hot level's messages on top of the base level networking ones: the
        /// client state, the speeder button's press and release, and the gift choice. A press
        /// is dropped while the game is paused; its release and the other messages still arrive.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage<HotClientState, HotStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, HotButtonDownMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonUpMessage, HotButtonUpMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<GiftPartRequestMessage, HotGiftPartRequestEvent>(LevelId, true);
        }
    }
}
