/*
 * Payload types raised through KNEvents. Heavy_PlayerScoredAgainst is raised by HeavyGoal when a
 * goal owner loses a point, and HeavyGameState consumes it.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Heavy
{
    public class Heavy_RoundResetEvent : KNBaseEvent
    {
        public int RoundNumber;
    }

    public class Heavy_MainGameStart : KNBaseEvent
    {
    }

    public class Heavy_PlayerBoost : KNBaseEvent
    {
        public HeavyPlayer Player;
    }

    public class Heavy_PlayersInitialized : KNBaseEvent
    {
    }

    public class Heavy_PlayerScoredAgainst : KNBaseEvent
    {
        public HeavyPlayer Player;
    }
}
