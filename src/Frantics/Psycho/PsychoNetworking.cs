using Frantics.Core;

namespace Frantics.Psycho
{
	/// <summary>
	/// Registers the Psycho level's messages: the client state, the phone's tilt and the lance
	/// button, all keyed by LevelId.
	/// </summary>
	public class PsychoNetworking : LevelNetworking
	{
		protected override void RegisterMessages()
		{
			base.RegisterMessages();

			// Only the client state is delivered while paused; the input messages are not.
			NetworkSender.Instance.RegisterMessage<PsychoClientState, PsychoStateUpdateMessageEvent>(LevelId, true);
			NetworkSender.Instance.RegisterMessage<GyroAxisMessage, PsychoGyroAxisMessageEvent>(LevelId, false);
			NetworkSender.Instance.RegisterMessage<ButtonDownMessage, PsychoButtonDownMessageEvent>(LevelId, false);
		}
	}
}
