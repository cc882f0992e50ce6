/*
 * Declares a typed network event for each of this game's messages and registers each message type
 * with its event under the level's id. The client-state update is registered with true, and the
 * gyro, button-down and button-up input messages with false.
 */
using GalvoNor                       ;
using UnityEngine                   ;
using UnityEngine.Networking        ;
using Frantics.Core                 ;
using Frantics.Pass                 ;

namespace Frantics.Pass
{
    /// <summary>
    /// These empty subclasses give each message its own event type that listeners can subscribe to
    /// by type.
    /// </summary>
    public class PassStateUpdateMessageEvent : NetworkEvent<PassClientState> { }
    public class PassGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage> { }
    public class PassButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> { }
    public class PassButtonUpMessageEvent : NetworkEvent<ButtonUpMessage> { }

    public class PassNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            // Base registrations run before the four specific to this game.
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage <PassClientState  , PassStateUpdateMessageEvent      >(LevelId, true );
            NetworkSender.Instance.RegisterMessage <GyroAxisMessage  , PassGyroAxisMessageEvent         >(LevelId, false);
            NetworkSender.Instance.RegisterMessage <ButtonDownMessage, PassButtonDownMessageEvent       >(LevelId, false);
            NetworkSender.Instance.RegisterMessage <ButtonUpMessage  , PassButtonUpMessageEvent         >(LevelId, false);
        }
    }
}
