using GalvoNor;

/// <summary>
/// Raised when a game reaches its end result; the game state then shows the game results.
/// Minigames with their own result data derive from it (Auction, Final).
/// </summary>
public class GameplayResultEvent : KNBaseEvent
{
    /// <summary>
    /// Player indexes (ServerPlayer.PlayerID) of the winners of the game.
    /// </summary>
    public int[] PlayerWinnersIndex;
}
