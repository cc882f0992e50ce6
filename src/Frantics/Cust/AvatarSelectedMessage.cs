using UnityEngine.Networking;

namespace Frantics.Cust
{
    /// <summary>
    /// Phone to TV: the id of the animal the player picked. The id travels as a packed uint and is
    /// cut back to a byte on read.
    /// </summary>
    public class AvatarSelectedMessage : LevelMessage
    {
        public byte AvatarId;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)AvatarId);
        }

        public override void Deserialize(NetworkReader reader)
        {
            AvatarId = (byte)reader.ReadPackedUInt32();
        }
    }
}
