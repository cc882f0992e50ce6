/*
 * Carries one player's identity, avatar, colour, photo and session details over the network, after
 * the fields of the base PlayerDataMessage. Deserialize reads the fields in exactly the order
 * Serialize writes them. Adding, removing or reordering a field must therefore be done the same
 * way in both methods, or every later field is misread.
 */
using UnityEngine;
using UnityEngine.Networking;
using Frantics.Avatars;
using Frantics.Boosts;
using Frantics.Core;

namespace Frantics.Networking
{
    public class PlayerDataMessage2 : MyNetworkManager.PlayerDataMessage
    {
        public string PlayerGuid;
        public int AvatarId;
        public int ColorId;
        public byte[] PhotoData;
        public bool DeletePlayer;
        public bool ReinitPlayer;
        public string Name;
        public string SKU;
        public int ServerBuildNumber;
        public string UniqueSessionId;
        public bool IsAI;
        public string GameId;

        public override void Deserialize(NetworkReader reader)
        {
            // The base fields come first in the stream, matching base.Serialize in Serialize.
            base.Deserialize(reader);

            PlayerGuid = reader.ReadString();
            AvatarId = reader.ReadInt32();
            ColorId = reader.ReadInt32();
            PhotoData = reader.ReadBytesAndSize();
            DeletePlayer = reader.ReadBoolean();
            ReinitPlayer = reader.ReadBoolean();
            Name = reader.ReadString();
            SKU = reader.ReadString();
            ServerBuildNumber = reader.ReadInt32();
            UniqueSessionId = reader.ReadString();
            IsAI = reader.ReadBoolean();
            GameId = reader.ReadString();
        }

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);

            writer.Write(PlayerGuid);
            writer.Write(AvatarId);
            writer.Write(ColorId);
            // A null photo is written with length 0, so senders do not need a non-null array.
            writer.WriteBytesAndSize(PhotoData, (PhotoData != null) ? PhotoData.Length : 0);
            writer.Write(DeletePlayer);
            writer.Write(ReinitPlayer);
            writer.Write(Name);
            writer.Write(SKU);
            writer.Write(ServerBuildNumber);
            writer.Write(UniqueSessionId);
            writer.Write(IsAI);
            writer.Write(GameId);
        }
    }
}
