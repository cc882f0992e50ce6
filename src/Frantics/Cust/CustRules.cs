using UnityEngine;

namespace Frantics.Cust
{
    /// <summary>
    /// Rules asset of the lobby level. The lobby has no rounds of its own, so it keeps only the
    /// common game rules; it is loaded from Rules/CustRules.
    /// </summary>
    [CreateAssetMenu(menuName = "Game rules/Cust")]
    public class CustRules : Core.GameRules
    {
        private static CustRules m_CurrentRules = null;

        /// <summary>
        /// Cached from the server context, or from the client context when no server context
        /// exists; the cache is kept until it is destroyed.
        /// </summary>
        public static CustRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    CustSceneContext currentSceneContext = FindObjectOfType<CustSceneContext>();
                    m_CurrentRules = currentSceneContext == null ?
                        FindObjectOfType<CustClientSceneContext>().CustRules :
                        currentSceneContext.CustRules;
                }
                return m_CurrentRules;
            }
        }
    }
}
