using GalvoNor;

namespace Frantics.Hot
{
    /// <summary>
    /// Raised by the game state when a player's vehicle crosses the finish of the race.
    /// </summary>
    public class Hot_PlayerFinished : KNBaseEvent
    {
        public string PlayerGuid;
    }
}
