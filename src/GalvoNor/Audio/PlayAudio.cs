namespace GalvoNor.Audio
{
	/// <summary>
	/// Asks for a sound; the GlobalAudioManager fills OutPlayingSource with its handle while the
	/// event is raised (it stays null when no manager listens).
	/// </summary>
	public class PlayAudio : KNBaseEvent
	{
		public GlobalAudioManager.PlayConfig Config;
		public AudioClipHandle OutPlayingSource;
	}
}
