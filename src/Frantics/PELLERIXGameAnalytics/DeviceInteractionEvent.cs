using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The player interacted with the phone (no fields of its own).
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceInteractionEvent : KNBaseEvent
	{
	}
}
