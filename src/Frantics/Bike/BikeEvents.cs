/*
 * Plain event payloads passed through KNEvents, each holding only what listeners read: a player
 * reference, a round count, a player guid, or a respawn flag with a track position.
 */
using GalvoNor;

namespace Frantics.Bike
{
    /// <summary>
    /// ResetRound raises this without setting Player.
    /// </summary>
    public class Bike_RoundReset : KNBaseEvent
    {
        public BikePlayer Player;
    }

    public class Bike_NewCircleStarted : KNBaseEvent
    {
        public int RoundCount;
    }

    public class Bike_PlayerDead : KNBaseEvent
    {
        public BikePlayer Player;
    }

    public class Bike_PlayerStunned : KNBaseEvent
    {
        public BikePlayer Player;
    }

    public class Bike_TutorialTriggered : KNBaseEvent
    {
        public string PlayerGuid;
    }

    public class Bike_ForceTutorial : KNBaseEvent
    {
        public bool ForceRespawn;
        public float TrackPercentage;
    }
}
