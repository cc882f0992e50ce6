/*
 * Declares the network event types for the Bouncy level's client messages and registers each
 * message type against its event under this level's id.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyStateUpdateMessageEvent:NetworkEvent<BouncyClientState>{}
    public class BouncyGyroAxisMessageEvent:NetworkEvent<GyroAxisMessage>{}
    public class BouncyButtonDownMessageEvent:NetworkEvent<ButtonDownMessage>{}

    public class BouncyNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // This is the only registration that passes the extra true argument.
            NetworkSender.Instance.RegisterMessage<BouncyClientState, BouncyStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, BouncyGyroAxisMessageEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, BouncyButtonDownMessageEvent>(LevelId);
        }
    }
}
