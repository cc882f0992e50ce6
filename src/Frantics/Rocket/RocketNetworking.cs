/*
 * Defines one network event type per rocket message and registers each message with its event for
 * this level. RegisterMessages calls the base registration first, then adds the client state, gyro
 * axis, button down, button up and part gift messages under LevelId.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Rocket
{
    public class RocketStateUpdateMessageEvent : NetworkEvent<RocketClientState> { }

    public class RocketGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage> { }

    public class RocketButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> { }

    public class RocketButtonUpMessageEvent : NetworkEvent<ButtonUpMessage> { }

    public class RocketPartGiftEvent : NetworkEvent<RocketPartGiftMessage> { }

    public class RocketNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // The flag is false only for the gyro axis and button down messages; what it changes
            // is decided inside RegisterMessage.
            NetworkSender.Instance.RegisterMessage<RocketClientState, RocketStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, RocketGyroAxisMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, RocketButtonDownMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonUpMessage, RocketButtonUpMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<RocketPartGiftMessage, RocketPartGiftEvent>(LevelId, true);
        }
    }
}
