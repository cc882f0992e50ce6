namespace Frantics.Cust
{
    /// <summary>
    /// Raised on the TV when a player picked an animal on the phone.
    /// </summary>
    public class AvatarSelectedEvent : NetworkEvent<AvatarSelectedMessage>
    {
    }
}
