/*
 * Extension method that fills a component's JogClientSceneContext from its GameObject or the
 * nearest parent that has one.
 */
using UnityEngine;

namespace Frantics.Jog
{
    public static class JogClientSceneContextInjector
    {
        public static void Inject(this IJogClientSceneContextInjector context, GameObject gameObject)
        {
            // GetComponentInParent checks the object itself before its parents; when nothing is
            // found the property stays null and a warning is logged.
            context.JogClientSceneContext = gameObject.GetComponentInParent<JogClientSceneContext>();
            if (context.JogClientSceneContext == null)
            {                
                D.GameWarning("Missing " + typeof(JogClientSceneContext).Name + " in scene!", null);                
                return;
            }
        }
    }
}
