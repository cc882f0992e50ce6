/*
 * Empty NetworkEvent subclass for GyroAxisMessage, paired with it in IceNetworking.
 */
using UnityEngine;

namespace Frantics.Ice
{
    public class IceGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    {

    }
}
