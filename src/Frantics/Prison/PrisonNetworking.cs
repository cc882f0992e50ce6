using Frantics.Core;

namespace Frantics.Prison
{
	public class PrisonNetworking : LevelNetworking
	{
		protected override void RegisterMessages()
		{
			base.RegisterMessages();
			// State and button-up are forwarded always while gyro and button-down are not, so a
			// release is never dropped from the hold logic.
			NetworkSender.Instance.RegisterMessage<PrisonClientState, PrisonStateUpdateMessageEvent>(LevelId, forwardAlways: true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, PrisonGyroAxisMessageEvent>(LevelId, forwardAlways: false);
			NetworkSender.Instance.RegisterMessage<ButtonDownMessage, PrisonButtonDownMessageEvent>(LevelId, forwardAlways: false);
			NetworkSender.Instance.RegisterMessage<ButtonUpMessage, PrisonButtonUpMessageEvent>(LevelId, forwardAlways: true);
		}
	}
}
