/*
 * Heavy adds no fields to the client state, so both directions defer to the base and use its wire
 * format.
 */
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Heavy
{
    public class HeavyClientState : BaseClientState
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
