using Frantics.Subtitles;
using GalvoNor;

/// <summary>
/// Raised when a voiced clip that has subtitles starts playing; UISubtitles shows its lines.
/// </summary>
public class OnSubtitledAudioStarted : KNBaseEvent
{
	/// <summary>
	/// Name of the audio file, shown before each line when localization debugging is on.
	/// </summary>
	public string FileName;

	/// <summary>
	/// The timed lines of the clip.
	/// </summary>
	public SubtitleItem[] Items;
}
