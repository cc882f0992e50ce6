using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A step or result of the automated phone self-test.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class AITestRunnerEvent : KNBaseEvent
	{
		public string TestId;
	}
}
