namespace Frantics.Cust
{
    /// <summary>
    /// Raised on the TV when a player confirmed that everybody is ready.
    /// </summary>
    public class EverybodyReadyEvent : NetworkEvent<EverybodyReadyMessage>
    {
    }
}
