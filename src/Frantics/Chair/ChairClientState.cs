/*
 * Synced client state for the Chair level that adds CurrentRound, which starts at -1 before any
 * round is assigned. CopyState and IsEqual handle it alongside the base state. The casts in both
 * require the other state to be a ChairClientState.
 */
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Chair
{
	
    public class ChairClientState : BaseClientState
    {
        public ChairClientState()
        {
            CurrentRound = -1;
        }

        public int CurrentRound { get; set; }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);
            ChairClientState state = (ChairClientState)s;
            
            CurrentRound = state.CurrentRound;
        }

        public override bool IsEqual(SyncState s)
        {
            ChairClientState state = (ChairClientState)s;
            // Equality needs both a matching round and equal base state.
            bool equal = CurrentRound == state.CurrentRound;
            return equal && base.IsEqual(s);
        }

        /// <summary>
        /// CurrentRound goes over the network with the other public properties (SyncState's
        /// serialization), so nothing is added here.
        /// </summary>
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
