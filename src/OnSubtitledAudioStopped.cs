using GalvoNor;

/// <summary>
/// Carries no data; raised when a subtitled clip stops, so UISubtitles clears its lines.
/// </summary>
public class OnSubtitledAudioStopped : KNBaseEvent
{
}
