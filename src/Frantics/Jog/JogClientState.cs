/*
 * Jog client state with no fields of its own: both methods only call the base, so its wire format
 * is the same as BaseClientState's.
 */
using UnityEngine.Networking;
using Frantics.Common;
using Frantics.UIClient;

namespace Frantics.Jog
{
    public class JogClientState : BaseClientState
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
