namespace GalvoNor.Audio
{
	/// <summary>
	/// Asks the GlobalAudioManager to set a parameter of its audio mixer.
	/// </summary>
	public class SetMixerParameter : KNBaseEvent
	{
		public string ParamName;
		public float Value;
	}
}
