using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The user's profile is reported (no fields of its own: the session's user id goes with every event).
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class UserProfileEvent : KNBaseEvent
	{
	}
}
