/*
 * Exposes a settable chair scene context for an injector to assign.
 */
using Frantics;

namespace Frantics.Chair
{
    public interface IChairSceneContextInjector
    {
        ChairSceneContext ChairSceneContext { get; set; }
    }
}
