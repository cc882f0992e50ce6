/*
 * Declares the walk level's network messages and the event types they are delivered as, and
 * registers each pair under the level's LevelId. The server-side listeners in WalkGameState,
 * WalkPlayer and WalkPlayerManager subscribe to these events. SendSelectedGameId and SendReady
 * send a game choice and a ready signal to the server on the reliable channel.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Frantics.Walk
{
    public class WalkStateUpdateMessageEvent : NetworkEvent<WalkClientState> { }
    public class WalkGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage> { }
    public class WalkGameSelectedEvent : NetworkEvent<LoadSceneMessage> { }
    public class WalkPlayerReadyEvent : NetworkEvent<EmptyMessage> { }
    public class WalkButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> { }

    public class WalkHandOffCompleteMessage : LevelMessage { }
    public class WalkHandOffCompleteMessageEvent : NetworkEvent<WalkHandOffCompleteMessage> { }

    /// <summary>
    /// LevelId and Mode are written as packed uint32 and cast back to byte when read, so values
    /// above 255 lose their high bits. Both sides keep the order LevelId, then Mode.
    /// </summary>
    public class LoadSceneMessage : LevelMessage
    {
        public byte LevelId;
        public byte Mode;
        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)LevelId);
            writer.WritePackedUInt32((uint)Mode);
        }
        public override void Deserialize(NetworkReader reader)
        {
            LevelId = (byte)reader.ReadPackedUInt32();
            Mode = (byte)reader.ReadPackedUInt32();
        }
    }

    /// <summary>
    /// The name is written first, then the photo bytes with a length prefix, and reading follows
    /// the same order.
    /// </summary>
    public class PlayerSignUpMessage : MessageBase
    {
        public string PlayerName;
        public byte[] PhotoData;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(PlayerName);
            writer.WriteBytesFull(PhotoData);
        }

        public override void Deserialize(NetworkReader reader)
        {
            PlayerName = reader.ReadString();
            PhotoData = reader.ReadBytesAndSize();
        }
    }

    public class WalkNetworking : LevelNetworking
    {
        /// <summary>
        /// Each call pairs a message type with the NetworkEvent type it is raised as, under this
        /// level's LevelId.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // ----BI-DIRECTIONAL MESSAGES------

            // RELIABLE
            NetworkSender.Instance.RegisterMessage<WalkClientState, WalkStateUpdateMessageEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<WalkHandOffCompleteMessage, WalkHandOffCompleteMessageEvent>(LevelId);

            // ----SERVER->CLIENT MESSAGES------

            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, WalkGyroAxisMessageEvent>(LevelId, false);

            // ----CLIENT->SERVER MESSAGES------

            NetworkSender.Instance.RegisterMessage<LoadSceneMessage, WalkGameSelectedEvent>(LevelId);
            // The ready message carries no payload; the handler identifies the sender by the
            // event's PlayerGuid.
            NetworkSender.Instance.RegisterMessage<EmptyMessage, WalkPlayerReadyEvent>(LevelId);
            NetworkSender.Instance.RegisterMessage<ButtonDownMessage, WalkButtonDownMessageEvent>(LevelId, false);
        }

        public void SendSelectedGameId(byte gameId, byte mode)
        {
            SendToServer(new LoadSceneMessage { LevelId = gameId, Mode = mode }, NetworkSender.Channel.Reliable);
        }

        public void SendReady()
        {
            SendToServer(new EmptyMessage(), NetworkSender.Channel.Reliable);
        }
    }
}
