/*
 * Looks up the LockSceneContext above a GameObject through
 * GameObjectExtensions.GetComponentInParent and stores it on the injector. If none is found it
 * logs a game warning, and the property is then left null.
 */
using UnityEngine;

namespace Frantics.Lock
{
    public static class ILockSceneContextInjectorExtensions
    {
        public static void Inject(this ILockSceneContextInjector context, GameObject gameObject)
        {
            context.LockSceneContext = GameObjectExtensions.GetComponentInParent<LockSceneContext>(gameObject, true);
            if (context.LockSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(LockSceneContext).Name + " in scene!", null);
            }
        }
    }
}
