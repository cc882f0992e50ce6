using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A phone could not deliver its analytics events after this many attempts.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceFailedToSendEventsEvent : KNBaseEvent
	{
		public int NumberFailedAttempts;
	}
}
