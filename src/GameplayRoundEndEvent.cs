using GalvoNor;

/// <summary>
/// Raised when a round ends with its winners; the game state then shows the round results.
/// </summary>
public class GameplayRoundEndEvent : KNBaseEvent
{
    /// <summary>
    /// Player indexes (ServerPlayer.PlayerID) of the winners of the round.
    /// </summary>
    public int[] PlayerWinnersIndex;

    public int RoundNumber;
}
