/*
 * Fills the implementer's GTBasicClientSceneContext from the given object or the nearest parent
 * that holds one.
 */
using UnityEngine;

namespace Frantics.GTBasic
{
    public static class GTBasicClientSceneContextInjector
    {
        public static void Inject(this IGTBasicClientSceneContextInjector context, GameObject gameObject)
        {
            context.GTBasicClientSceneContext = gameObject.GetComponentInParent<GTBasicClientSceneContext>();

            // On a miss the property stays null and D.CoreWarning is called with the type name.
            if (context.GTBasicClientSceneContext == null)
            {
                D.CoreWarning("Missing " + typeof(GTBasicClientSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
