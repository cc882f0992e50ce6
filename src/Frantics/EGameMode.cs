/*
 * Byte-backed game mode: none, tutorial, normal, or hard, numbered 0 to 3.
 */
namespace Frantics
{
    public enum EGameMode : byte
    {
        NONE = 0,
        TUTORIAL,
        NORMAL,
        HARD
    }
}
