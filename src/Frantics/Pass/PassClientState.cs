/*
 * Sync state for this game. It adds no fields of its own, so reading and writing both simply defer
 * to the base client state.
 */
using UnityEngine                   ;
using UnityEngine.Networking        ;
using LansaRex                        ;

namespace Frantics.Pass
{
    public class PassClientState : Frantics.UIClient.BaseClientState
    {
        public PassClientState() { }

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
