/*
 * Lock client state that adds one UI state id, 22, and serializes nothing beyond the base state.
 */
using UnityEngine;
using UnityEngine.Networking;
using Frantics.UIClient;

namespace Frantics.Lock
{
    public class LockClientState : BaseClientState
    {

        public enum EClientUIState : byte
        {
            CUSTOM_STATE = 22,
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
