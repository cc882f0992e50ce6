/*
 * Empty NetworkEvent subclass for IceClientState, paired with it in IceNetworking.
 */
using UnityEngine;
using Frantics;

namespace Frantics.Ice
{
    public class IceStateUpdateMessageEvent : NetworkEvent<IceClientState>
    {

    }
}
