/*
 * Exposes a settable server scene context under the name SceneContext.
 */
using Frantics;

namespace Frantics.Core
{
    public interface ISceneContextInjector
    {
        ServerSceneContext SceneContext { get; set; }
    }
}
