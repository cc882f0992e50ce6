/*
 * An extension method that fills ChairClientSceneContext from the nearest one on the object or its
 * parents, logging a game warning when none is found.
 */
using UnityEngine;

namespace Frantics.Chair
{
    public static class ChairClientSceneContextInjector
    {
        public static void Inject(this IChairClientSceneContextInjector context, GameObject gameObject)
        {
            context.ChairClientSceneContext = gameObject.GetComponentInParent<ChairClientSceneContext>();

            if (context.ChairClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(ChairSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
