/*
 * Extension method that fills a component's BouncyClientSceneContext from its GameObject or the
 * nearest parent holding one, logging a warning when none is found.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public static class KingsClientSceneContextInjector
    {
        public static void Inject(this IBouncyClientSceneContextInjector context, GameObject gameObject)
        {
            context.BouncyClientSceneContext = gameObject.GetComponentInParent<BouncyClientSceneContext>();

            if (context.BouncyClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(BouncyClientSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
