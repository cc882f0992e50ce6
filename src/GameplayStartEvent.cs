using GalvoNor;

/// <summary>
/// Raised when the gameplay of a minigame starts, with the number of players taking part.
/// </summary>
public class GameplayStartEvent : KNBaseEvent
{
    public int NumberOfPlayers;
}
