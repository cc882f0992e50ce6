/*
 * Client-side state for the Prison level that adds no data to BaseClientState. It is sent through
 * PrisonStateUpdateMessageEvent, as PrisonNetworking registers it.
 */
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Prison
{
    public class PrisonClientState : BaseClientState
    {
        public PrisonClientState()
        { }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
        }

        /// <summary>
        /// Any field added here must be written after the base call and read back in Deserialize in
        /// the same order.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
        }
    }
}
