/*
 * Declares a network event type for each of this level's client messages and registers each
 * message with its event under LevelId.
 */
using UnityEngine;
using Frantics.Core;
namespace Frantics.Chu
{
	public class ChuStateUpdateMessageEvent : NetworkEvent<ChuClientState>
	{ }

	public class ChuGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage>
	{ }

	public class ChuButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
	{ }

	public class ChuButtonUpMessageEvent : NetworkEvent<ButtonUpMessage>
	{ }
	
	public class ChuNetworking : LevelNetworking
	{
		protected override void RegisterMessages()
		{
			base.RegisterMessages();

			// The flag is true for client state and button-up messages and false for gyro and
			// button-down messages.
			NetworkSender.Instance.RegisterMessage<ChuClientState, ChuStateUpdateMessageEvent>(LevelId, true);
			NetworkSender.Instance.RegisterMessage<GyroAxisMessage, ChuGyroAxisMessageEvent>(LevelId, false);
			NetworkSender.Instance.RegisterMessage<ButtonDownMessage, ChuButtonDownMessageEvent>(LevelId, false);
			NetworkSender.Instance.RegisterMessage<ButtonUpMessage, ChuButtonUpMessageEvent> (LevelId, true);
		}
	}
}
