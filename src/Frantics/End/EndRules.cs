/*
 * Holds the end scene's tunables: the random delay range in seconds for winners' celebration
 * sounds, 5 to 8 by default. Instance finds the rules once through the server scene context, or
 * through the client scene context when no server one exists, and caches them in a static field.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.End
{
    [CreateAssetMenu(menuName = "Game rules/End")]
    public class EndRules : GameRules
    {
        static EndRules m_CurrentRules;
        public Vector2 WinSoundRandomDelay;

        public EndRules()
        {
            WinSoundRandomDelay = new Vector2(5f, 8f);
        }

        public static EndRules Instance
        {
            get
            {
                if (m_CurrentRules == null)
                {
                    EndSceneContext sceneContext = FindObjectOfType<EndSceneContext>();
                    if (sceneContext == null)
                    {
                        // Assumes a client scene context exists whenever there is no server one.
                        m_CurrentRules = FindObjectOfType<EndClientSceneContext>().EndRules;
                    }
                    else
                    {
                        m_CurrentRules = sceneContext.EndRules;
                    }
                }
                return m_CurrentRules;
            }
        }

    }
}
