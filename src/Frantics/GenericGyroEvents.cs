/*
 * Event that hands the reused gyro axis message to listeners.
 */
namespace Frantics
{
    public class GenericGyroEvents
    {
        public class GyroDataUpdated : GalvoNor.KNBaseEvent
        {
            public GyroAxisMessage gyroAxis;
        }
    }
}
