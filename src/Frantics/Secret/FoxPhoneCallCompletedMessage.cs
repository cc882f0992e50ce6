namespace Frantics.Secret
{
    /// <summary>
    /// Sent by the called phone when the fox has finished talking and hangs up.
    /// </summary>
    public class FoxPhoneCallCompletedMessage : LevelMessage
    { }
}
