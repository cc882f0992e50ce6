namespace Frantics.Secret
{
    /// <summary>
    /// Message event raised when the called player has read the mission.
    /// </summary>
    public class SecretCallCompleteEvent : NetworkEvent<CallCompletedMessage>
    { }
}
