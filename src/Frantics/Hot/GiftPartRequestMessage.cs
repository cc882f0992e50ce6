namespace Frantics.Hot
{
    /// <summary>
    /// Sent by the phone of the player whose turn it is: the player chosen to receive the gift
    /// part; not accepted while the choice is only hovered, accepted once it is confirmed.
    /// </summary>
    public class GiftPartRequestMessage : LevelMessage
    {
        public string TargetPlayerGuid;
        public bool Accepted;
    }
}
