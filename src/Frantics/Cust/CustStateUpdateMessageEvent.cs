namespace Frantics.Cust
{
    /// <summary>
    /// The Cust client state sent from the TV to a phone (or raised locally for an AI player).
    /// </summary>
    public class CustStateUpdateMessageEvent : NetworkEvent<CustClientState>
    {
    }
}
