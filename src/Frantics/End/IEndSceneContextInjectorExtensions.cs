/*
 * Fills an injector's EndSceneContext from the parents of the given object; when none is found,
 * the property stays null and a warning is logged.
 */
using UnityEngine;

namespace Frantics.End
{
    public static class IEndSceneContextInjectorExtensions
    {
        public static void Inject(this IEndSceneContextInjector context, GameObject gameObject)
        {
            context.EndSceneContext = GameObjectExtensions.GetComponentInParent<Frantics.End.EndSceneContext>(gameObject, true);
            if (context.EndSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(EndSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }
}
