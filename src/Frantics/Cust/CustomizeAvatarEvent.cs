namespace Frantics.Cust
{
    /// <summary>
    /// Raised on the TV for every shake of a player (by the phone, or by CustAI).
    /// </summary>
    public class CustomizeAvatarEvent : NetworkEvent<CustomizeAvatarMessage>
    {
    }
}
