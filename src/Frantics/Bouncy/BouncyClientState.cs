/*
 * Client state synced for the Bouncy level, adding to the base state a CountdownTime that starts
 * at -1. Copy and comparison cast the other state to BouncyClientState and include the countdown,
 * throwing if given another type. Serialization is left to the base class.
 */
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Bouncy
{
    public class BouncyClientState : BaseClientState
    {
        public int CountdownTime { get; set; }

        public BouncyClientState()
        {
            CountdownTime = -1;
        }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);
            var state = (BouncyClientState)s;
            CountdownTime = state.CountdownTime;
        }

        public override bool IsEqual(SyncState s)
        {
            var state = (BouncyClientState)s;
            var equal = CountdownTime == state.CountdownTime;
            return equal && base.IsEqual(s);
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
