namespace Frantics.Cust
{
    /// <summary>
    /// Phone to TV: the player held the everybody-ready button to its end.
    /// </summary>
    public class EverybodyReadyMessage : LevelMessage
    {
    }
}
