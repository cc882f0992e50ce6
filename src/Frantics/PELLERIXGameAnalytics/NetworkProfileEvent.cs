using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The network the app started on; NatType stays 0 where the platform reports none.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class NetworkProfileEvent : KNBaseEvent
	{
		public int NatType;
	}
}
