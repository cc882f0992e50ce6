/*
 * Event that hands the shared accelerometer axis to listeners.
 */
namespace Frantics
{
    public class GenericAccelerometerEvents
    {
        public class AccelDataUpdated : GalvoNor.KNBaseEvent
        {
            public GenericAccelerometerAxis accelAxis;
        }
    }
}
