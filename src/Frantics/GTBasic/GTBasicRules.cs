/*
 * GTBasic rules asset with a static accessor that finds the active rules through the scene
 * context.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.GTBasic
{
    [CreateAssetMenu(menuName = "Game rules/GTBasic")]
    public class GTBasicRules : GameRules
    {
        static GTBasicRules m_CurrentRules;

        public static GTBasicRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    var serverContext = FindObjectOfType<GTBasicServerSceneContext>();
                    // Uses the server context first and falls back to the client one. The result
                    // stays cached in the static field.
                    m_CurrentRules = serverContext == null ? FindObjectOfType<GTBasicClientSceneContext>().GTBasicRules : serverContext.GTBasicRules;
                }
                return m_CurrentRules;
            }
        }
    }
}
