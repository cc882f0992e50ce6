using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The user received a reward (e.g. an avatar prop).
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class RewardEvent : KNBaseEvent
	{
		public string RewardId;
	}
}
