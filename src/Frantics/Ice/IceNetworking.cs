/*
 * Adds the ice level's three message registrations, keyed by this level's id, after the shared
 * ones from the base class: the client state update and the gyro and button-down input messages.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Ice
{
    public class IceNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage<IceClientState, IceStateUpdateMessageEvent>(this.LevelId, true);

            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, IceGyroAxisMessageEvent>(this.LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, IceButtonDownMessageEvent>(this.LevelId, false);
        }
    }
}
