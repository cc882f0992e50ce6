namespace Frantics.Final
{
    using GalvoNor;

    /// <summary>
    /// Raised by a FinalPlayer when it enters its dead state; carries that player's Guid.
    /// </summary>
    public class FinalPlayerDied : KNBaseEvent
    {
        public string guid;
    }
}
