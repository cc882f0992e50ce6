namespace Frantics.Final
{
    using GalvoNor;

    /// <summary>
    /// Raised when a dynamite explodes, so dynamite holders can schedule a new one.
    /// </summary>
    public class FinalDynamiteExploded : KNBaseEvent
    {
    }
}
