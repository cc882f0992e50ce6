using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A game ends, completed or not; Duration is in whole seconds since its start.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class GameEndEvent : KNBaseEvent
	{
		public string GameId;
		public string Mode;
		public string LevelId;
		public int PlayerCount;
		public int Duration;
		public bool IsCompleted;
	}
}
