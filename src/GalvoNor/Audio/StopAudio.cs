namespace GalvoNor.Audio
{
	/// <summary>
	/// Asks the GlobalAudioManager to stop a playing sound.
	/// </summary>
	public class StopAudio : KNBaseEvent
	{
		public GlobalAudioManager.StopConfig Config;
	}
}
