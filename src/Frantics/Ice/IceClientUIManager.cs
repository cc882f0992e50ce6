/*
 * Declares slots for the ice scene contexts, plus an extension that fills the shared context from
 * the object's own hierarchy.
 */
using Frantics.Cust;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Ice
{
    public interface IIceSceneContextInjector
    {
        IceSceneContext IceSceneContext { get; set; }
    }

    public static class IIceSceneContextInjectorExtensions
    {
        public static void Inject(this IIceSceneContextInjector context, GameObject gameObject)
        {
            // Passing true searches this object and its parents with inactive ones included; a
            // miss leaves the property null and the type name goes to D.GameWarning.
            context.IceSceneContext = gameObject.GetComponentInParent<IceSceneContext>(true);
            if (context.IceSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(IceSceneContext).Name + " in scene!", null);
            }
        }
    }

    public interface IIceClientSceneContextInjector
    {
        IceClientSceneContext IceClientSceneContext { get; set; }
    }
}
