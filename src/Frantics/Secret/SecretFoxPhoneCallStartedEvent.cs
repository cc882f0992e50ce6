namespace Frantics.Secret
{
    /// <summary>
    /// Message event raised when the fox starts talking on the call.
    /// </summary>
    public class SecretFoxPhoneCallStartedEvent : NetworkEvent<FoxPhoneCallStartedMessage>
    { }
}
