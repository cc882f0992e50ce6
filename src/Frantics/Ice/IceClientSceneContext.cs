/*
 * Scene context for the ice level that exposes its rules and networking as ice-specific types.
 */
namespace Frantics.Ice
{
    using Frantics.Core;
    using UnityEngine;

    public class IceClientSceneContext : ClientSceneContext
    {
        private IceRules m_IceRules;
        private IceNetworking m_IceNetworking;

        public override string LevelName
        {
            get { return "Ice"; }
        }

        public IceRules IceRules
        {
            get
            {
                // Casts the base GameRules once and caches it. A null result is retried on the
                // next access, and a rules object of another type makes the cast throw.
                if (m_IceRules == null)
                {
                    m_IceRules = (IceRules)GameRules;
                }
                return m_IceRules;
            }
        }

        public IceNetworking Networking
        {
            get
            {
                if (m_IceNetworking == null)
                {
                    m_IceNetworking = (IceNetworking)LevelNetworking;
                }
                return m_IceNetworking;
            }
        }
    }
}
