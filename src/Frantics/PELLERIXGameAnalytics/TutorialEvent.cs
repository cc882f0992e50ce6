using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A tutorial was shown; TimeSpent is -1 when no time was measured.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class TutorialEvent : KNBaseEvent
	{
		public string FlowId;
		public string UserResponse;
		public int TimeSpent;
	}
}
