using UnityEngine.Networking;

namespace Frantics.Cust
{
    /// <summary>
    /// Phone to TV: the selfie (JPG bytes) and the name the player gave the avatar. The photo is
    /// written with a length prefix so ReadBytesAndSize can read it back.
    /// </summary>
    public class AvatarDataMessage : LevelMessage
    {
        public byte[] PhotoData;
        public string Name;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WriteBytesFull(PhotoData);
            writer.Write(Name);
        }

        public override void Deserialize(NetworkReader reader)
        {
            PhotoData = reader.ReadBytesAndSize();
            Name = reader.ReadString();
        }
    }
}
