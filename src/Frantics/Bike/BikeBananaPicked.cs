using GalvoNor;

namespace Frantics.Bike
{
    /// <summary>
    /// Raised when a rider picks up a banana on the track; the tutorial listens for it to start
    /// its banana step.
    /// </summary>
    public class BikeBananaPicked : KNBaseEvent
    {
    }
}
