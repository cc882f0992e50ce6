/*
 * Event types for the Lock KNEvents bus. Five carry no data and act as signals; the bomb events
 * carry the LockBomb involved, and the kill event carries a PlayerGuid string.
 */
using GalvoNor;
using GalvoNor.AI;
using UnityEngine.Networking;

namespace Frantics.Lock
{
    public class Lock_PlayerKilled : KNBaseEvent
    {
        public string PlayerGuid;
    }

    public class Lock_RoundResult : KNBaseEvent
    {
    }

    public class Lock_RoundReset : KNBaseEvent
    {
    }

    public class Lock_BombActivated : KNBaseEvent
    {
        public LockBomb Bomb;
    }

    public class Lock_BombExploded : KNBaseEvent
    {
        public LockBomb Bomb;
    }

    public class Lock_BombDisabled : KNBaseEvent
    {
        public LockBomb Bomb;
    }

    public class Lock_RoundFinalizingStarted : KNBaseEvent
    {
    }

    public class Lock_FireSuperTrap : KNBaseEvent
    {
    }

    public class Lock_TutorialComplete : KNBaseEvent
    {
    }
}
