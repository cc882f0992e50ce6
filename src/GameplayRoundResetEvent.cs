using GalvoNor;

/// <summary>
/// Carries no data; raised when the round results are over and the next round is set up.
/// </summary>
public class GameplayRoundResetEvent : KNBaseEvent
{
}
