/*
 * Fills the implementer's WalkSceneContext from the object or its parents, inactive ones included.
 */
using Frantics.Walk;
using UnityEngine;

namespace Frantics.Walk
{
    public static class IWalkSceneContextInjectorExtensions
    {
        public static void Inject(this IWalkSceneContextInjector context, GameObject gameObject)
        {
            context.WalkSceneContext = gameObject.GetComponentInParent<WalkSceneContext>(true);

            // On a miss the property stays null and D.GameWarning is called with the type name.
            if (context.WalkSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(WalkSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
