namespace Frantics.Cust
{
    /// <summary>
    /// Raised on the TV when a player confirmed the selfie and the name of the avatar.
    /// </summary>
    public class AvatarDataEvent : NetworkEvent<AvatarDataMessage>
    {
    }
}
