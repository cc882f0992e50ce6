using GalvoNor;

namespace Frantics
{
	/// <summary>
	/// Changes the ambience: the GlobalAudioManager stops the old one and loops the new one.
	/// </summary>
	public class ChangeAmbientEvent : KNBaseEvent
	{
		public AudioList.Sounds AmbientId;
	}
}
