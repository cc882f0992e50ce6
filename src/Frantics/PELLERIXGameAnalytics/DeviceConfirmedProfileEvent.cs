using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A phone's player confirmed name and animal, in a console session and game.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceConfirmedProfileEvent : KNBaseEvent
	{
		public string PlayerName;
		public string AnimalType;
		public string PS4SessionID;
		public string PS4GameID;
	}
}
