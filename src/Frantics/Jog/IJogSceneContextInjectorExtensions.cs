/*
 * Fills an injector's JogSceneContext by searching the given GameObject and its parents, including
 * inactive ones. If none is found, it logs a game warning and leaves the property null.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Jog
{
    public static class IJogSceneContextInjectorExtensions
    {
        public static void Inject(this IJogSceneContextInjector context, GameObject gameObject)
        {
            context.JogSceneContext = gameObject.GetComponentInParent<JogSceneContext>(true);
            if (context.JogSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(JogSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }
}
