namespace Frantics.Final
{
    /// <summary>
    /// Network event raised when a FinalClientState update arrives for this level; registered in
    /// FinalNetworking.
    /// </summary>
    public class FinalStateUpdateMessageEvent : NetworkEvent<FinalClientState>
    {
    }
}
