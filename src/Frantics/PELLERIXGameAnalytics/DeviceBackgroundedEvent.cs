using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The phone app went to or came back from the background.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceBackgroundedEvent : KNBaseEvent
	{
		public bool IsBackgrounded;
	}
}
