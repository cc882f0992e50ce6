/*
 * Network event type for a PrisonClientState update, paired with it in PrisonNetworking.
 */
using UnityEngine.Networking;

namespace Frantics.Prison
{
    public class PrisonStateUpdateMessageEvent : NetworkEvent<PrisonClientState>
    { }
}
