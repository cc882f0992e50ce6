/*
 * Classifies a game as minigame, final, intermezzo, transition, or other.
 */
namespace Frantics
{
    public enum GameType
    {
        None,
        Minigame,
        Final,
        Intermezzo,
        Transition,
        Other
    }
}
