using GalvoNor;

namespace Frantics
{
	/// <summary>
	/// Changes the music: the GlobalAudioManager fades the old music out over FadeOut seconds and
	/// loops the new one.
	/// </summary>
	public class ChangeMusicEvent : KNBaseEvent
	{
		public AudioList.Sounds MusicId;
		public float FadeOut;
	}
}
