/*
 * Walk rules asset holding the bounds, in seconds, from which WalkGameState draws the delay
 * between fox idle talks.
 */
using UnityEngine;

namespace Frantics.Walk
{
    [CreateAssetMenu(menuName = "Game rules/Walk")]
    public class WalkRules : Core.GameRules
    {
        private static WalkRules m_CurrentRules = null;
        /// <summary>
        /// On first access it takes the rules from the server scene context, or from the client
        /// scene context when no server one exists. The result is cached in a static field.
        /// </summary>
        public static WalkRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    WalkSceneContext currentSceneContext = FindObjectOfType<WalkSceneContext>();
                    m_CurrentRules = currentSceneContext == null ?
                        FindObjectOfType<WalkClientSceneContext>().WalkRules :
                        currentSceneContext.WalkRules;
                }
                return m_CurrentRules;
            }
        }

        public float m_FoxTalkIntervalMin = 20.0f;
        public float m_FoxTalkIntervalMax = 30.0f;
    }
}
