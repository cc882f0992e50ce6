/*
 * Exposes a settable base scene context for an injector to assign.
 */
using Frantics;

namespace Frantics.Core
{
    public interface IBaseSceneContextInjector
    {
        BaseSceneContext BaseSceneContext { get; set; }
    }
}
