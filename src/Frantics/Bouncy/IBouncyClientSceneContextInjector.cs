/*
 * Exposes a settable bouncy client scene context for injection.
 */
using Frantics;

namespace Frantics.Bouncy
{
    public interface IBouncyClientSceneContextInjector
    {
        BouncyClientSceneContext BouncyClientSceneContext { get; set; }
    }
}
