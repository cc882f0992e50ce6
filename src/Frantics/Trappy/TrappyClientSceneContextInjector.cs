/*
 * Extension method that fills a component's client scene context from the object itself or its
 * nearest ancestor holding one. If none is found, it logs a game warning and leaves the property
 * null.
 */
using UnityEngine;

namespace Frantics.Trappy
{
    public static class TrappyClientSceneContextInjector
    {
        public static void Inject(this ITrappyClientSceneContextInjector context, GameObject gameObject)
        {
            context.TrappyClientSceneContext = gameObject.GetComponentInParent<TrappyClientSceneContext>();

            if(context.TrappyClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(TrappySceneContext).Name + " in scene!");
            }
        }
    }
}
