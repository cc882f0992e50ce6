/*
 * Chooses whether subtitles are placed up or down.
 */
namespace Frantics.UIServer
{
    public enum SubtitlePosition
    {
        UP,
        DOWN
    }
}
