using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The TV's settings as saved: volumes in percent, the tutorial mode and subtitles.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class SettingsEvent : KNBaseEvent
	{
		public int SFXVol;
		public int MusicVol;
		public int TutorialMode;
		public bool SubtitlesEnabled;
		public int VOVol;
	}
}
