/*
 * Client scene context for the level named "Jog" that returns the base GameRules and
 * LevelNetworking as their Jog types.
 */
using Frantics.Core;

namespace Frantics.Jog
{
    public class JogClientSceneContext : ClientSceneContext
    {
        private JogRules m_JogRules;
        private JogNetworking m_JogNetworking;

        public override string LevelName
        {
            get { return "Jog"; }
        }

        public JogRules JogRules
        {
            get
            {
                if (this.m_JogRules == null)
                {
                    // The cast runs on first access and the result is cached; if GameRules is
                    // null, nothing is cached and the cast runs again on the next access.
                    this.m_JogRules = (JogRules)GameRules;
                }
                return this.m_JogRules;
            }
        }

        public JogNetworking Networking
        {
            get
            {
                if (m_JogNetworking == null)
                {
                    m_JogNetworking = (JogNetworking)LevelNetworking;
                }
                return m_JogNetworking;
            }
        }
    }
}
