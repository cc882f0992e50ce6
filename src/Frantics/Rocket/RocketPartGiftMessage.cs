/*
 * Network message carrying a target player's GUID string and an accept flag. Deserialize reads the
 * fields in the order Serialize writes them: string, then bool.
 */
using UnityEngine.Networking;

namespace Frantics.Rocket
{
    public class RocketPartGiftMessage : MessageBase
    {
        public string TargetPlayerGuid;
        public bool Accepted;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(TargetPlayerGuid);
            writer.Write(Accepted);
        }

        public override void Deserialize(NetworkReader reader)
        {
            TargetPlayerGuid = reader.ReadString();
            Accepted = reader.ReadBoolean();
        }
    }
}
