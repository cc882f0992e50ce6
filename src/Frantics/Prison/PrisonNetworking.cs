/*
 * Registers the Prison level's four client message types under this level's id, each paired with
 * the event type that carries it.
 */
using Frantics.Core;

namespace Frantics.Prison
{
	public class PrisonNetworking : LevelNetworking
	{
		protected override void RegisterMessages()
		{
			base.RegisterMessages();
			// State updates and button-up messages are registered to be delivered while paused;
			// gyro and button-down messages are not.
			NetworkSender.Instance.RegisterMessage<PrisonClientState, PrisonStateUpdateMessageEvent>(LevelId, deliverWhenPaused: true);
            NetworkSender.Instance.RegisterMessage<GyroAxisMessage, PrisonGyroAxisMessageEvent>(LevelId, deliverWhenPaused: false);
			NetworkSender.Instance.RegisterMessage<ButtonDownMessage, PrisonButtonDownMessageEvent>(LevelId, deliverWhenPaused: false);
			NetworkSender.Instance.RegisterMessage<ButtonUpMessage, PrisonButtonUpMessageEvent>(LevelId, deliverWhenPaused: true);
		}
	}
}
