/*
 * Assigns the nearest BouncySceneContext found on the object or its parents, inactive ones
 * included. When none exists, it logs a warning and the property stays null.
 */
using UnityEngine;

namespace Frantics.Bouncy {

    public static class IBouncySceneContextInjectorExtensions
    {
        public static void Inject(this IBouncySceneContextInjector context, GameObject gameObject)
        {
            context.BouncySceneContext = gameObject.GetComponentInParent<BouncySceneContext>(true);
            if (context.BouncySceneContext == null)
            {
                D.GameWarning("Missing " + typeof(BouncySceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
