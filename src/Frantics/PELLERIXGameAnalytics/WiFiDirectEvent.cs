using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The TV's own Wi-Fi network was switched on or off.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class WiFiDirectEvent : KNBaseEvent
	{
		public bool Enabled;
	}
}
