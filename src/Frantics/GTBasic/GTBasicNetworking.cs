using Frantics.Core;

namespace Frantics.GTBasic
{
    public class GTBasicNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Server-to-client state sync registered with true, the other setting from the gyro
            // message.
            NetworkSender.Instance.RegisterMessage<GTBasicClientState, GTBasicStateUpdateMessageEvent>(LevelId, true);
            // For receives from client to server, set reliable or not here
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, GTBasicGyroAxisMessageEvent>(LevelId, false);
        }
    }
}
