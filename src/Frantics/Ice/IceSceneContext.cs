/*
 * Server scene context for the Ice level. LevelName is fixed, and each typed accessor casts a base
 * member once and keeps the result. If the base object is of another type, the explicit cast
 * throws InvalidCastException. A null base value casts to null and is not kept, so the cast runs
 * again on the next read.
 */
using Frantics.Core;

namespace Frantics.Ice
{
    /// <summary>
    /// Server-side scene context for Ice. It exposes the base services cast to their Ice types;
    /// each cast is cached on first use.
    /// </summary>
    public class IceSceneContext : ServerSceneContext
    {
        private IceRules m_IceRules;
        private IceGameState m_IceGameState;
        private IcePlayerManager m_IcePlayerManager;
        private IceTutorial m_IceTutorial;

        public override string LevelName
        {
            get { return "Ice"; }
        }

        public IceRules IceRules
        {
            get
            {
                if (m_IceRules == null)
                {
                    m_IceRules = (IceRules)GameRules;
                }
                return m_IceRules;
            }
        }

        /// <summary>
        /// Hides the base GameState only for callers holding an IceSceneContext reference; through
        /// a ServerSceneContext reference the untyped base property is read.
        /// </summary>
        public new IceGameState GameState
        {
            get
            {
                if (m_IceGameState == null)
                {
                    // base. is required: the bare name would call this same property and recurse.
                    m_IceGameState = (IceGameState)base.GameState;
                }
                return m_IceGameState;
            }
        }

        /// <summary>
        /// Shares the cached field behind SpecificPlayerManager, so both return the same object.
        /// </summary>
        public new IcePlayerManager PlayerManager
        {
            get { return SpecificPlayerManager; }
        }

        public IcePlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_IcePlayerManager == null)
                {
                    m_IcePlayerManager = (IcePlayerManager)base.PlayerManager;
                }
                return m_IcePlayerManager;
            }
        }

        public IceTutorial SpecificTutorial
        {
            get
            {
                if (m_IceTutorial == null)
                {
                    m_IceTutorial = (IceTutorial)Tutorial;
                }
                return m_IceTutorial;
            }
        }
    }
}
