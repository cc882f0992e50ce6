/*
 * Event payload naming a part position and the player guid to swap with.
 */
using GalvoNor;

namespace Frantics.Hot
{
    public class Hot_SwapPartWithPlayerEvent : KNBaseEvent
    {
        public byte PartPosition;
        public string PlayerGuid;
    }
}
