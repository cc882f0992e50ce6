/*
 * Fills the implementer's GTBasicSceneContext with the nearest GTBasicServerSceneContext on the
 * object or its parents, inactive ones included.
 */
using UnityEngine;

namespace Frantics.GTBasic
{
    public static class IGTBasicSceneContextInjectorExtensions
    {
        public static void Inject(this IGTBasicSceneContextInjector context, GameObject gameObject)
        {
            context.GTBasicSceneContext = gameObject.GetComponentInParent<GTBasicServerSceneContext>(true);

            // A miss leaves the property null and passes the type name to D.CoreWarning.
            if (context.GTBasicSceneContext == null)
            {
                D.CoreWarning("Missing " + typeof(GTBasicServerSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
