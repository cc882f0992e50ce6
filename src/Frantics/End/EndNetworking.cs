/*
 * Adds the end scene's two messages to the base level registrations, binding each payload to its
 * event wrapper under this level's id.
 */
using Frantics.Core;

namespace Frantics.End
{
    public class EndNetworking : Frantics.Core.LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage<EndClientState, EndStateUpdateMessageEvent>(LevelId, true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, EndGyroAxisMessageEvent>(LevelId, true);
        }
    }
}
