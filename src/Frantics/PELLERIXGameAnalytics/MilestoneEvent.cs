using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The user reached a milestone.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class MilestoneEvent : KNBaseEvent
	{
		public string MilestoneId;
	}
}
