/*
 * Finds the PassServerSceneContext above a GameObject, stores it on any IPassSceneContextInjector,
 * and logs a core warning when the search finds none.
 */
using UnityEngine;

using Debug = UnityDBG.D;

namespace Frantics.Pass
{
    public static class IPassSceneContextInjectorExtensions
    {
        public static void Inject(this IPassSceneContextInjector context, GameObject gameObject)
        {
            // Passing true also searches inactive parents. The property is assigned even when the
            // result is null, so the warning is the only signal.
            PassServerSceneContext sceneContext = gameObject.GetComponentInParent<PassServerSceneContext>(true);
            context.PassSceneContext = sceneContext;

            if (sceneContext == null)
            {
                Debug.CoreWarning("Missing " + typeof(PassServerSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
