using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A phone came back to a running game after Duration seconds away.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceReconnectedToGameEvent : KNBaseEvent
	{
		public int Duration;
	}
}
