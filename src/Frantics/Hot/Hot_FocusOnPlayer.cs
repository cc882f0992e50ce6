/*
 * Event payload naming the HotPlayer that should be focused on.
 */
using GalvoNor;

namespace Frantics.Hot
{
    public class Hot_FocusOnPlayer : KNBaseEvent
    {
        public HotPlayer Player;
    }
}
