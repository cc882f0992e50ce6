namespace Frantics.Secret
{
    /// <summary>
    /// Message event raised when the fox has finished talking on the call.
    /// </summary>
    public class SecretFoxPhoneCallCompletedEvent : NetworkEvent<FoxPhoneCallCompletedMessage>
    { }
}
