namespace Frantics.Secret
{
    /// <summary>
    /// Sent by the called phone when the fox starts talking on the call.
    /// </summary>
    public class FoxPhoneCallStartedMessage : LevelMessage
    { }
}
