using Frantics;

namespace Frantics.Bike
{
    /// <summary>
    /// Implementers receive the bike server scene context through this settable property.
    /// </summary>
    public interface IBikeSceneContextInjector
    {
        BikeServerSceneContext BikeSceneContext { get; set; }
    }
}
