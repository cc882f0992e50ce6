namespace Frantics.Core
{
    /// <summary>
    /// Explicit values 0 to 3; keep them stable when adding types.
    /// </summary>
    public enum TutorialType
    {
        AnimationControl = 0, // phone/controller can be used to animate the game
        PhoneControl = 1, // phone/controller control is connected to player
        Sabotage = 2,
        HowToWin = 3,
    }
}
