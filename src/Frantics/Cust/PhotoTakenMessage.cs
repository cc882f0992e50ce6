namespace Frantics.Cust
{
    /// <summary>
    /// Phone to TV: the player took the selfie. It carries nothing; the event names the sender.
    /// </summary>
    public class PhotoTakenMessage : LevelMessage
    {
    }
}
