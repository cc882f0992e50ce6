using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The TV program went to or came back from the background.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class PS4BackgroundedEvent : KNBaseEvent
	{
		public bool IsBackgrounded;
	}
}
