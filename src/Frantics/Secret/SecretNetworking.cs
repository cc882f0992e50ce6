using Frantics.Core;

namespace Frantics.Secret
{
	/// <summary>
	/// The Secret level's messages: the client state and gyro to the phones, and the steps of the
	/// fox's call from the called phone (picked up, fox talking, fox done, mission read).
	/// </summary>
	public class SecretNetworking : LevelNetworking
	{
		protected override void RegisterMessages()
		{
			base.RegisterMessages();

			// ----SERVER->CLIENT MESSAGES------

			NetworkSender.Instance.RegisterMessage<SecretClientState, SecretStateUpdateMessageEvent>(LevelId, deliverWhenPaused: true);
			NetworkSender.Instance.RegisterMessage<GyroAxisMessage, SecretGyroAxisMessageEvent>(LevelId, deliverWhenPaused: false);

			// ----CLIENT->SERVER MESSAGES------

			// The call's steps are delivered while paused too, so a pause never loses one.
			NetworkSender.Instance.RegisterMessage<AcceptedCallMessage, SecretAcceptedCallEvent>(LevelId, deliverWhenPaused: true);
			NetworkSender.Instance.RegisterMessage<FoxPhoneCallStartedMessage, SecretFoxPhoneCallStartedEvent>(LevelId, deliverWhenPaused: true);
			NetworkSender.Instance.RegisterMessage<FoxPhoneCallCompletedMessage, SecretFoxPhoneCallCompletedEvent>(LevelId, deliverWhenPaused: true);
			NetworkSender.Instance.RegisterMessage<CallCompletedMessage, SecretCallCompleteEvent>(LevelId, deliverWhenPaused: true);
		}

		public void AcceptedCall()
		{
			SendToServer(new AcceptedCallMessage(), NetworkSender.Channel.Reliable);
		}

		public void FoxPhoneCallStarted()
		{
			SendToServer(new FoxPhoneCallStartedMessage(), NetworkSender.Channel.Reliable);
		}

		public void FoxPhoneCallCompleted()
		{
			SendToServer(new FoxPhoneCallCompletedMessage(), NetworkSender.Channel.Reliable);
		}

		public void SendCallCompleted()
		{
			SendToServer(new CallCompletedMessage(), NetworkSender.Channel.Reliable);
		}
	}
}
