/*
 * Exposes a settable chu client scene context for injection.
 */
using Frantics;

namespace Frantics.Chu
{
    public interface IChuClientSceneContextInjector
    {
        ChuClientSceneContext ChuClientSceneContext { get; set; }
    }
}
