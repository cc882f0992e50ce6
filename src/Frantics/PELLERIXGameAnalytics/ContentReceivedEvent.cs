using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The phone received the game's content (no fields of its own).
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class ContentReceivedEvent : KNBaseEvent
	{
	}
}
