/*
 * Extension method that finds a HeavyClientSceneContext on the given object or its parents. It
 * logs a game warning and leaves the property null when none is found.
 */
using UnityEngine;
using GalvoNor;
using System.Reflection;

namespace Frantics.Heavy
{
    public static class HeavyClientSceneContextInjector
    {
        public static void Inject(this IHeavyClientSceneContextInjector context, GameObject gameObject)
        {
            context.HeavyClientSceneContext = gameObject.GetComponentInParent<HeavyClientSceneContext>();

            if (context.HeavyClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(HeavyClientSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
