/*
 * Extension method that fills the context from the nearest LockClientSceneContext on the object or
 * its parents; when there is none, it logs a warning and the property stays null.
 */
using UnityEngine;

namespace Frantics.Lock
{
    public static class LockClientSceneContextInjector
    {
        public static void Inject(this ILockClientSceneContextInjector context, GameObject gameObject)
        {
            context.LockClientSceneContext = gameObject.GetComponentInParent<LockClientSceneContext>();
            if (context.LockClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(LockClientSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }

}
