/*
 * Carries no data; its type alone identifies the event.
 */
using GalvoNor;

namespace Frantics.Rocket
{
    public class RocketRaceStarted : KNBaseEvent
    {
    }
}
