/*
 * Extension that fills an IIceClientSceneContextInjector from the nearest IceClientSceneContext on
 * the object or its parents, logging a warning and leaving it null when none exists.
 */
namespace Frantics.Ice
{
    using GalvoNor;
    using UnityEngine;

    public static class IceClientSceneContextInjector
    {
        public static void Inject(this IIceClientSceneContextInjector context, GameObject gameObject)
        {
            context.IceClientSceneContext = gameObject.GetComponentInParent<IceClientSceneContext>();
            if (context.IceClientSceneContext == null)
            {
                D.GameWarning((object)("Missing " + typeof(IceClientSceneContext).Name + " in scene!"), null);
                return;
            }
        }
    }
}
