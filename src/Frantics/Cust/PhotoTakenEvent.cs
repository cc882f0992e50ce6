namespace Frantics.Cust
{
    /// <summary>
    /// Raised on the TV when a player took the selfie (by the phone, or by CustAI).
    /// </summary>
    public class PhotoTakenEvent : NetworkEvent<PhotoTakenMessage>
    {
    }
}
