/*
 * Event payload classes for the chair game, passed through KNEvents; ChairGameState listens for
 * AllPlayersTurnIsOver to count turns.
 */
using GalvoNor;
using UnityEngine;
using Frantics.PlayerComponents;

namespace Frantics.Chair
{
    public class HitByActivePlayerEvent : KNBaseEvent
    {
        public int PlayerID;
    }

    public class AllPlayersTurnIsOver: KNBaseEvent
    {
    }

    public class MineExploded : KNBaseEvent
    {
        public ChairMine Mine;
        public ChairPlayer Player;
    }

    public class TrampolineTriggered : KNBaseEvent
    {
        public ChairTrampoline Trampoline;
        public ChairPlayer Player;
    }

    public class PlayerDied : KNBaseEvent
    {
        /// <summary>
        /// Identifies the player by a guid string, not by a PlayerID.
        /// </summary>
        public string guid;
    }
}
