/*
 * Synced client state for GTBasic that adds nothing to the wire format. Both overrides only call
 * the base, so reads and writes stay symmetric.
 */
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.GTBasic
{
    public class GTBasicClientState : BaseClientState
    {
        public enum EClientUIState : byte
        {
            CUSTOM_STATE = 22
        }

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
