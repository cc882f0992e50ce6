/*
 * Declares the psycho scene's context slots, plus an extension that fills the client context by
 * searching the object's hierarchy.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Psycho
{
    public interface IPsychoSceneContextInjector
    {
        PsychoSceneContext PsychoSceneContext { get; set; }
    }

    public interface IPsychoClientSceneContextInjector
    {
        PsychoClientSceneContext PsychoClientSceneContext { get; set; }
    }

    public static class IPsychoClientSceneContextInjectorExtensions
    {
        public static void Inject(this IPsychoClientSceneContextInjector context, GameObject gameObject)
        {
            // With no includeInactive argument, components on inactive objects are skipped. A miss
            // leaves the property null and passes the type name to D.GameWarning.
            context.PsychoClientSceneContext = gameObject.GetComponentInParent<PsychoClientSceneContext>();
            if (context.PsychoClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(PsychoClientSceneContext).Name + " in scene!", null);
            }
        }
    }
}
