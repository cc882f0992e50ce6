/*
 * Exposes a settable client scene context for an injector to assign.
 */
using Frantics;

namespace Frantics.Core
{
    public interface IClientSceneContextInjector
    {
        ClientSceneContext ClientSceneContext { get; set; }
    }
}
