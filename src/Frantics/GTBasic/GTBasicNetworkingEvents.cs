/*
 * Event types that pair each GTBasic network message with its KNEvents listeners.
 */
namespace Frantics.GTBasic
{
    public class GTBasicStateUpdateMessageEvent : NetworkEvent<GTBasicClientState>
    {
    }

    public class GTBasicGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
    {
    }
}
