using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A network problem and how long it lasted.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class NetworkConditionsEvent : KNBaseEvent
	{
		public int Duration;
		public string ProblemStatus;
		public string ProblemType;
	}
}
