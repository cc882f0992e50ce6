/*
 * Fills an injector's ChairSceneContext from the nearest parent context and logs a warning when
 * none exists.
 */
using GalvoNor;
using UnityEngine;
using Frantics.Networking;
using Frantics.Core;

namespace Frantics.Chair
{
    public static class IChairSceneContextInjectorExtensions
    {
        public static void Inject(this IChairSceneContextInjector context, GameObject gameObject)
        {
            // The search includes inactive objects, and the property is set even when nothing is
            // found, leaving it null.
            context.ChairSceneContext = gameObject.GetComponentInParent<ChairSceneContext>(true);
            if (context.ChairSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(ChairSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }
}
