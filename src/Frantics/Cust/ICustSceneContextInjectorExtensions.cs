using Frantics.Core;
using UnityEngine;

namespace Frantics.Cust
{
    public static class ICustSceneContextInjectorExtensions
    {
        /// <summary>
        /// Searches up the parent chain, including inactive objects, so injection works before the
        /// hierarchy is enabled. When nothing is found, a warning is logged and the property stays
        /// null.
        /// </summary>
        public static void Inject(this ICustSceneContextInjector context, GameObject gameObject)
        {
            context.Cust = gameObject.GetComponentInParent<CustSceneContext>(true);

            if (context.Cust == null)
            {
                D.GameWarning("Missing " + typeof(CustSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }
}
