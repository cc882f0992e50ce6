using GalvoNor;

namespace Frantics.Hot
{
    /// <summary>
    /// Raised when the assembly camera goes back from one player to the whole platform.
    /// </summary>
    public class Hot_FocusOnAllPlayers : KNBaseEvent
    {
    }
}
