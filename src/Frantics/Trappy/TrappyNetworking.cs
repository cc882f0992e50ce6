/*
 * Network messages and registration for Trappy. Each message type is bound to an event type, and
 * handlers subscribe to those events through KNEvents. TrapPositionMessage writes a grid cell and
 * a trap type, and reads them back in the same order. TrappyNetworking registers the three message
 * types for this level and sends turn states and trap positions to the server.
 */
using Frantics.Core;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Frantics.Trappy
{
    public class TrappyStateUpdateMessageEvent : NetworkEvent<TrappyClientState> { }

    public class TrappyTrapPositionMessageEvent : NetworkEvent<TrapPositionMessage>{}

    public class TrappySwipeMessageMessageEvent : NetworkEvent<SwipeMessage> {}


    public class TrapPositionMessage : LevelMessage
    {
        public int x;
        public int y;

        public TrappyClientState.TrapType TrapType;

        /// <summary>
        /// Fields must be read in the same order as they are written: x, then y, then the trap
        /// type.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            // The int-to-uint cast round-trips in Deserialize. Small non-negative coordinates keep
            // the packed form short.
            writer.WritePackedUInt32((uint) x);
            writer.WritePackedUInt32((uint) y);
            writer.Write((int)TrapType);
        }

        public override void Deserialize(NetworkReader reader)
        {
            x = (int) reader.ReadPackedUInt32();
            y = (int) reader.ReadPackedUInt32();
            // The trap type travels as a full Int32 rather than a packed value.
            TrapType = (TrappyClientState.TrapType)reader.ReadInt32();
        }
    }

    public class TrappyNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage<TrappyClientState, TrappyStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<TrapPositionMessage, TrappyTrapPositionMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<SwipeMessage, TrappySwipeMessageMessageEvent>(LevelId, false);
        }

        public void SendTurnStateToServer(byte stateNumber)
        {
            // The byte is widened into a UNET IntegerMessage for sending.
            SendToServer(new IntegerMessage(stateNumber));
        }

        public void SendTrapPositionToServer(int x, int y, TrappyClientState.TrapType trapType)
        {
            SendToServer(new TrapPositionMessage() {x = x, y = y, TrapType = trapType});
        }
    }
}
