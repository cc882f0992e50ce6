using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The result of a phone's attempt to reach the TV, and how long it took.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class PS4ConnectivityEvent : KNBaseEvent
	{
		public string ConnectionResult;
		public string ConnectionDetail;
		public int Duration;
	}
}
