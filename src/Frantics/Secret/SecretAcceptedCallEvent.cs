namespace Frantics.Secret
{
    /// <summary>
    /// Message event raised when the called phone picks up.
    /// </summary>
    public class SecretAcceptedCallEvent : NetworkEvent<AcceptedCallMessage>
    { }
}
