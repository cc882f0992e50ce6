namespace Frantics.Final
{
    /// <summary>
    /// Message event raised when a player presses the action button in the final level.
    /// </summary>
    public class FinalButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
    {
    }
}
