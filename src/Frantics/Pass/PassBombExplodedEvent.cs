/*
 * Event that carries a player GUID; PassGameState listens for it to decide whether the round
 * continues or the game ends.
 */
using GalvoNor;

namespace Frantics.Pass
{
    public class PassBombExplodedEvent : KNBaseEvent
    {
        public string PlayerGuid;
    }
}
