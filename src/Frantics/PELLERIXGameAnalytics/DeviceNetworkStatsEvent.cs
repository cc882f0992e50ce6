using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A phone's message counts and its send efficiency.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceNetworkStatsEvent : KNBaseEvent
	{
		public int Sent;
		public int Received;
		public int Resent;
		public int Efficiency;
	}
}
