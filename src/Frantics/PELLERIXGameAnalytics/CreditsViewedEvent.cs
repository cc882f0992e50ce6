using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The credits were closed after Duration whole seconds.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class CreditsViewedEvent : KNBaseEvent
	{
		public int Duration;
	}
}
