using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A menu screen was opened; MenuScreenId is the screen's class name.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class MenuScreenEvent : KNBaseEvent
	{
		public string MenuScreenId;
	}
}
