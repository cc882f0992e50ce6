/*
 * Client state for the ice level. Both overrides only call the base, so its wire format matches
 * BaseClientState.
 */
namespace Frantics.Ice
{
    using Frantics.UIClient;
    using GalvoNor.Audio;
    using UnityEngine.Networking;

    public class IceClientState : BaseClientState
    {
        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
        }

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
        }
    }
}
