/*
 * Empty NetworkEvent subclass for ButtonDownMessage, paired with it in IceNetworking.
 */
using UnityEngine;

namespace Frantics.Ice
{
    public class IceButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
    {

    }
}
