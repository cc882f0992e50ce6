/*
 * Gives client scenes a context that finds and caches the client UI below it. An Inject extension
 * hands a component the nearest ClientSceneContext among its parents.
 */
namespace Frantics.Core
{
    using Frantics.UIClient;
    using UnityEngine;

    public class ClientSceneContext : BaseSceneContext
    {
        private UIClientGeneric m_UIClient;

        public UIClientGeneric ClientUI
        {
            get
            {
                if (m_UIClient == null)
                {
                    m_UIClient = this.GetComponentInChildren<UIClientGeneric>();
                }
                return m_UIClient;
            }
        }
    }

    public static class ClientSceneContextInjectorExtensions
    {
        public static void Inject(this IClientSceneContextInjector context, GameObject gameObject)
        {
            // When none is found, a warning is logged and the property is left null.
            context.ClientSceneContext = GameObjectExtensions.GetComponentInParent<ClientSceneContext>(gameObject, true);
            if (context.ClientSceneContext == null)
            {
                D.CoreWarning("Missing ClientSceneContext in scene!");
                return;
            }
        }
    }
}
