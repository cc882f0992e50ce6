/*
 * Network event types for Heavy messages, registered for this level's id. Listeners such as
 * HeavyClientManager subscribe to the event types through KNEvents.
 */
using Frantics.Core;
using GalvoNor;
using UnityEngine.Networking;

namespace Frantics.Heavy
{
    public class HeavyStateUpdateMessageEvent : NetworkEvent<HeavyClientState>
    {
    }

    public class HeavyGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    {
    }

    public class HeavyButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
    {
    }

    public class HeavyNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // Each message type is paired with the event type that carries it to listeners.
            NetworkSender.Instance.RegisterMessage<HeavyClientState, HeavyStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, HeavyGyroAxisMessageEvent>(LevelId, false);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, HeavyButtonDownMessageEvent>(LevelId, false);
        }
    }
}
