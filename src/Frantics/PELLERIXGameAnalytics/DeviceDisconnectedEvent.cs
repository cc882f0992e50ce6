using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A phone lost its connection, and why.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceDisconnectedEvent : KNBaseEvent
	{
		public string Reason;
	}
}
