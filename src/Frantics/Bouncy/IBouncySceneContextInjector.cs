/*
 * Exposes a settable bouncy scene context for an injector to assign.
 */
using Frantics;
using Frantics.Core;

namespace Frantics.Bouncy
{
    public interface IBouncySceneContextInjector
    {
        BouncySceneContext BouncySceneContext { get; set; }
    }
}
