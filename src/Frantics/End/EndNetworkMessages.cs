/*
 * Network event wrappers for the end scene's client state and gyro axis messages.
 */
using GalvoNor;

namespace Frantics.End
{ 
    public class EndStateUpdateMessageEvent : NetworkEvent<EndClientState> {}
    public class EndGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage> {}
}
