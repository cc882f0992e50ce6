/*
 * Exposes Trappy-typed views of the generic client scene context. It casts the base rules and
 * networking objects and finds the UI among child objects on first access. Each result is then
 * cached in its field.
 */
using Frantics.Core;

namespace Frantics.Trappy
{
    public class TrappyClientSceneContext : ClientSceneContext
    {
        public override string LevelName => "Trappy";

        private TrappyRules m_TrappyRules;
        public TrappyRules TrappyRules
        {
            get
            {
                // The result is cached after the first successful read. The cast throws if
                // GameRules is some other type, and a null base value is looked up again on the
                // next access.
                if (m_TrappyRules == null)
                {
                    m_TrappyRules = (TrappyRules)GameRules;
                }

                return m_TrappyRules;
            }
        }

        private TrappyNetworking m_TrappyNetworking;
        public TrappyNetworking Networking
        {
            get
            {
                if (m_TrappyNetworking == null)
                {
                    m_TrappyNetworking = (TrappyNetworking)LevelNetworking;
                }

                return m_TrappyNetworking;
            }
        }

        private TrappyClientUI m_TrappyClientUI;
        public TrappyClientUI TrappyClientUI
        {
            get
            {
                if (m_TrappyClientUI == null)
                {
                    m_TrappyClientUI = GetComponentInChildren<TrappyClientUI>();
                }

                return m_TrappyClientUI;
            }
        }
    }
}
