/*
 * Event payload holding a player guid and whether the gift is accepted.
 */
using GalvoNor;

namespace Frantics.Hot
{
    public class Hot_GiftPartPlayerEvent : KNBaseEvent
    {
        public string PlayerGuid;
        public bool Accept;
    }
}
