namespace Frantics.Cust
{
    /// <summary>
    /// Phone to TV: the player shook the phone once. It carries nothing; the event names the sender.
    /// </summary>
    public class CustomizeAvatarMessage : LevelMessage
    {
    }
}
