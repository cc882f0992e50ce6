namespace Frantics.Secret
{
    /// <summary>
    /// Sent by the called phone when its player has read the mission.
    /// </summary>
    public class CallCompletedMessage : LevelMessage
    { }
}
