/*
 * Exposes a settable server scene context under the name ChuSceneContext.
 */
using Frantics;
using Frantics.Core;

namespace Frantics.Chu
{
    public interface IChuSceneContextInjector
    {
        ChuServerSceneContext ChuSceneContext { get; set; }
    }
}
