/*
 * Exposes a settable bike client scene context for injection.
 */
using Frantics;

namespace Frantics.Bike
{
    public interface IBikeClientSceneContextInjector
    {
        BikeClientSceneContext BikeClientSceneContext { get; set; }
    }
}
