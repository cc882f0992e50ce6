namespace Frantics.Final
{
    using GalvoNor;

    /// <summary>
    /// Raised just before players are put back on their spawn points, so placed items can clear
    /// themselves.
    /// </summary>
    public class FinalAboutToResetPlayers : KNBaseEvent
    {
    }
}
