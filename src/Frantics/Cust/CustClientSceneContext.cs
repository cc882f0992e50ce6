/*
 * Cust scene context with typed shortcuts to the rules, networking and client manager, each cast
 * or looked up on first use and then cached.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Cust
{
    public class CustClientSceneContext : ClientSceneContext
    {
        public override string LevelName => "Cust";

        public CustRules CustRules
        {
            get
            {
                if(m_CustRules == null)
                {
                    // A direct cast, so a GameRules object of another type throws instead of
                    // returning null.
                    m_CustRules = (CustRules)GameRules;
                }

                return m_CustRules;
            }
        }
        public CustNetworking Networking
        {
            get
            {
                if (m_CustNetworking == null)
                {
                    m_CustNetworking = (CustNetworking)LevelNetworking;
                }

                return m_CustNetworking;
            }
        }
        public CustClientManager ClientManager
        {
            get
            {
                if (m_ClientManager == null)
                {
                    // The true argument includes inactive children. A null result is not cached,
                    // so the lookup repeats on later accesses.
                    m_ClientManager = GetComponentInChildren<CustClientManager>(true);
                }

                return m_ClientManager;
            }
        }

        private CustRules m_CustRules;
        private CustNetworking m_CustNetworking;
        private CustClientManager m_ClientManager;
    }

    public static class CustClientSceneContextInjector
    {
        /// <summary>
        /// Assigns the nearest context found on the object or its parents. If none is found it only
        /// logs a warning and leaves the property null.
        /// </summary>
        public static void Inject(this ICustClientSceneContextInjector context, GameObject gameObject)
        {
            context.CustClientSceneContext = gameObject.GetComponentInParent<CustClientSceneContext>();

            if (context.CustClientSceneContext == null)
            {
                D.GameWarning("Missing " + nameof(CustSceneContext) + " in scene!");
                return;
            }
        }
    }
}
