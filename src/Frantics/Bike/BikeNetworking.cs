using Frantics.Core;
using UnityEngine.Networking;

namespace Frantics.Bike
{
	/// <summary>
	/// Event fired on receiving a BikeStateUpdateMessage.
	/// </summary>
	public class BikeStateUpdateMessageEvent : NetworkEvent<BikeClientState> { }

	/// <summary>
	/// Event fired on receiving a GyroAxisMessage.
	/// </summary>
	public class BikeGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage> { }

	/// <summary>
	/// Event fired on receiving a ButtonDownMessage.
	/// </summary>
	public class BikeButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> { }

	/// <summary>
	/// Event fired on receiving a ButtonUpMessage.
	/// </summary>
	public class BikeButtonUpMessageEvent : NetworkEvent<ButtonUpMessage> { }

	public class BikeNetworking : LevelNetworking
	{
		protected override void RegisterMessages()
		{
			base.RegisterMessages();

			//Register reliable message
			NetworkSender.Instance.RegisterMessage<BikeClientState, BikeStateUpdateMessageEvent>(LevelId, true);

			//Register unreliable message
			NetworkSender.Instance.RegisterMessage<GyroAxisMessage, BikeGyroAxisMessageEvent>(LevelId, false);
			// Presses are not delivered while the game is paused; releases always are, so no button
			// stays held.
			NetworkSender.Instance.RegisterMessage<ButtonDownMessage, BikeButtonDownMessageEvent>(LevelId, false);

			NetworkSender.Instance.RegisterMessage<ButtonUpMessage, BikeButtonUpMessageEvent>(LevelId, true);
		}
	}
}
