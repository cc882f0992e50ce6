using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The user's online subscription status is reported (no fields of its own).
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class PlusStatusEvent : KNBaseEvent
	{
	}
}
