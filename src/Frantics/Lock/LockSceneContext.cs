/*
 * Server scene context for Lock. It reports the level name and exposes the base context's generic
 * services as their Lock types, caching each after the first successful lookup. Most getters cast
 * a base member, which throws InvalidCastException on first access if that member has another
 * type. The server UI and the pool manager are found among child components instead.
 */
using GalvoNor;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIServer;
using Frantics.UIClient;

namespace Frantics.Lock
{
    public class LockSceneContext : ServerSceneContext
    {
        #region Variables
        //---------------------------------------
        // VARIABLES
        //---------------------------------------

        public override string LevelName
        {
            get { return "Lock"; }
        }

        /// <summary>
        /// Each cache stays null until its getter first finds a value.
        /// </summary>
        private LockRules m_LockRules = null;
        private LockGameState m_SpecificGameState = null;
        private LockNetworking m_LockNetworking = null;
        private LockPlayerManager m_SpecificPlayerManager = null;
        private LockServerUI m_SpecificServerUI = null;
        private LockPoolManager m_PoolManager = null;
        private LockTutorial m_SpecificTutorial = null;
        #endregion

        #region Getters/Setters

        public LockRules LockRules
        {
            get
            {
                // Unity's == null also treats a destroyed object as null, so the cache refreshes
                // in that case. A null base value makes the getter retry on every call.
                if (m_LockRules == null)
                {
                    // An explicit cast passes null through unchanged but throws when GameRules is
                    // a different rules type.
                    m_LockRules = (LockRules)GameRules;
                }
                return m_LockRules;
            }
        }

        public LockGameState SpecificGameState
        {
            get
            {
                if (m_SpecificGameState == null)
                {
                    m_SpecificGameState = (LockGameState)GameState;
                }
                return m_SpecificGameState;
            }
        }

        public LockNetworking SpecificNetworking
        {
            get
            {
                if (m_LockNetworking == null)
                {
                    m_LockNetworking = (LockNetworking)LevelNetworking;
                }
                return m_LockNetworking;
            }
        }

        public LockPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    m_SpecificPlayerManager = (LockPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
            }
        }

        public LockServerUI SpecificServerUI
        {
            get
            {
                if (m_SpecificServerUI == null)
                {
                    // GetComponentInChildren searches this object and its active children. If
                    // nothing is found, the search repeats on every access.
                    m_SpecificServerUI = GetComponentInChildren<LockServerUI>();
                }
                return m_SpecificServerUI;
            }
        }

        public LockPoolManager PoolManager
        {
            get
            {
                if (m_PoolManager == null)
                {
                    // LockPlayerManager and LockThrowBomb rent and return pooled objects through
                    // this getter.
                    m_PoolManager = GetComponentInChildren<LockPoolManager>();
                }
                return m_PoolManager;
            }
        }

        public LockTutorial SpecificTutorial
        {
            get
            {
                if (m_SpecificTutorial == null)
                {
                    m_SpecificTutorial = (LockTutorial)Tutorial;
                }
                return m_SpecificTutorial;
            }
        }

        public LockAIManager SpecificAIManager
        {
            get
            {
                // Unlike the other getters, this one is not cached, so it casts again on every
                // access.
                return (LockAIManager)AIManager;
            }
        }

        #endregion

    }
}
