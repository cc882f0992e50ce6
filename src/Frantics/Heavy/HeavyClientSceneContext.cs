/*
 * Client scene context for the Heavy level. It reports the level name and exposes the general
 * rules and networking objects as their Heavy types.
 */
using UnityEngine;
using GalvoNor;

using Frantics.Core;

namespace Frantics.Heavy
{
    public class HeavyClientSceneContext : ClientSceneContext
    {
        public override string LevelName
        {
            get { return "Heavy"; }
        }

        private HeavyRules m_HeavyRules = null;
        public HeavyRules HeavyRules
        {
            get
            {
                // Cast once and cached. If GameRules is not a HeavyRules, the cast throws
                // InvalidCastException on first access.
                if (m_HeavyRules == null)
                {
                    m_HeavyRules = (HeavyRules)GameRules;
                }

                return m_HeavyRules;
            }
        }

        private HeavyNetworking m_HeavyNetworking = null;
        public HeavyNetworking Networking
        {
            get
            {
                if (m_HeavyNetworking == null)
                {
                    // The same cast-and-cache pattern applies to LevelNetworking.
                    m_HeavyNetworking = (HeavyNetworking)LevelNetworking;
                }

                return m_HeavyNetworking;
            }
        }
    }
}
