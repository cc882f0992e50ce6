/*
 * Client scene context for the Bouncy level; it reports the level name and exposes the game rules
 * typed as BouncyRules.
 */
using Frantics.Core;

namespace Frantics.Bouncy
{
    public class BouncyClientSceneContext : ClientSceneContext
    {
        private BouncyRules m_BouncyRules;

        public override string LevelName
        {
            get { return "Bouncy"; }
        }

        public BouncyRules BouncyRules
        {
            get
            {
                if (m_BouncyRules == null)
                {
                    // Cast once and cached. The cast throws if GameRules is another type, and if
                    // GameRules is null the cast is retried on the next access.
                    m_BouncyRules = (BouncyRules)GameRules;
                }

                return m_BouncyRules;
            }
        }
    }
}
