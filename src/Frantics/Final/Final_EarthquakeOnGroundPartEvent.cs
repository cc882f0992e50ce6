/*
 * Event carrying a single FinalGroundPart reference for the earthquake-on-ground-part
 * notification.
 */
namespace Frantics.Final
{
    using GalvoNor;

    public class Final_EarthquakeOnGroundPartEvent : KNBaseEvent
    {
        public FinalGroundPart GroundPart;
    }
}
