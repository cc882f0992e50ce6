namespace Frantics.Secret
{
    /// <summary>
    /// Message event for the Secret client state sent over this level's channel.
    /// </summary>
    public class SecretStateUpdateMessageEvent : NetworkEvent<SecretClientState>
    { }
}
