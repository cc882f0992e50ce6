using GalvoNor;

/// <summary>
/// Carries no data; raised by FlowManager.RestartGame when the whole session starts over, so
/// every holder of session data (players, options, credits, subtitles) resets it.
/// </summary>
public class RestartFullGameEvent : KNBaseEvent
{
}
