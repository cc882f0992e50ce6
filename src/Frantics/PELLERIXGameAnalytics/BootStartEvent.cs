using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The app started: which build, and which platform issued it.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class BootStartEvent : KNBaseEvent
	{
		public string BuildVersion;
		public string IssuerId;
	}
}
