/*
 * Defines event types raised at game start and at round and practice-round boundaries; only game
 * start carries data, a level id.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Core
{
    public class GameStartedEvent : KNBaseEvent
    {
        public byte LevelId;
    }
    public class PracticeRoundEndEvent : KNBaseEvent
    {
    }

    public class RoundStartEvent : KNBaseEvent
    {
    }

    public class RoundEndEvent : KNBaseEvent
    {
    }
}
