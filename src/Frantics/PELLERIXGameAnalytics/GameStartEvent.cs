using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A game (a pack of minigames) starts; GameId pairs it with its GameEndEvent.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class GameStartEvent : KNBaseEvent
	{
		public string GameId;
		public string Mode;
		public string LevelId;
		public string EntryPoint;
		public int PlayerCount;
		public bool HotspotEnabled;
	}
}
