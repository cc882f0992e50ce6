/*
 * Defines four network event types, one per Kings message: client state, gyro axis, launch and
 * button down. On registration each message type is bound to its event under the level's id after
 * the base messages. Only the client-state registration passes the extra true argument.
 */
using Frantics.Core;

namespace Frantics.Kings {
    public class KingsStateUpdateMessageEvent : NetworkEvent< KingsClientState > { }
    public class KingsGyroAxisMessageEvent : NetworkEvent< GyroAxisMessage > { }
    public class KingsLauncherMessageEvent : NetworkEvent< LaunchMessage > { }
    public class KingsButtonDownMessageEvent : NetworkEvent< ButtonDownMessage > { }

    public class KingsNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            NetworkSender.Instance.RegisterMessage< KingsClientState, KingsStateUpdateMessageEvent >( LevelId, true );
            NetworkSender.Instance.RegisterMessage< GyroAxisMessage, KingsGyroAxisMessageEvent >( LevelId );
            NetworkSender.Instance.RegisterMessage< LaunchMessage, KingsLauncherMessageEvent     >( LevelId );
            NetworkSender.Instance.RegisterMessage< ButtonDownMessage, KingsButtonDownMessageEvent     >( LevelId );
        }
    }
}
