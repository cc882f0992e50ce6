/*
 * Two contracts that expose settable GTBasic server and client scene contexts to the objects that
 * need them.
 */
namespace Frantics.GTBasic
{
    public interface IGTBasicSceneContextInjector
    {
        GTBasicServerSceneContext GTBasicSceneContext { get; set; }
    }

    public interface IGTBasicClientSceneContextInjector
    {
        GTBasicClientSceneContext GTBasicClientSceneContext { get; set; }
    }
}
