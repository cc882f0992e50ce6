namespace Frantics.Secret
{
    /// <summary>
    /// Sent by the called phone when its player picks up the fox's call.
    /// </summary>
    public class AcceptedCallMessage : LevelMessage
    { }
}
