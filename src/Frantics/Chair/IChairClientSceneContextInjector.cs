/*
 * Exposes a settable chair client scene context for injection.
 */
using Frantics;

namespace Frantics.Chair
{
    public interface IChairClientSceneContextInjector
    {
        ChairClientSceneContext ChairClientSceneContext { get; set; }
    }
}
