/*
 * Server scene context for the Heavy level. It gives typed access to the rules, game state, pool
 * manager and tutorial by casting or searching the base class's members.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavySceneContext : ServerSceneContext
    {
        #region Data - Interface - Properties

        public override string LevelName { get { return "Heavy"; } }

        public HeavyRules HeavyRules
        {
            get
            {
                // Cast once from GameRules and cached. A null result is looked up again on the
                // next call.
                if( m_HeavyRules == null )
                {
                    m_HeavyRules = (HeavyRules)GameRules;
                }
                return m_HeavyRules;
            }
        }
        private HeavyRules m_HeavyRules;

        public HeavyGameState SpecificGameState
        {
            get
            {
                // Cast again on every call, with no cache.
                return (HeavyGameState)GameState;
            }
        }

        public HeavyPoolManager PoolManager
        {
            get
            {
                // Searches the children again on each access while nothing is cached.
                if( m_PoolManager == null )
                    m_PoolManager = this.GetComponentInChildren<HeavyPoolManager>();
                return m_PoolManager;
            }
        }
        private HeavyPoolManager m_PoolManager;

        public HeavyTutorial SpecificTutorial
        {
            get
            {
                if( m_SpecificTutorial == null )
                {
                    m_SpecificTutorial = (HeavyTutorial)Tutorial;
                }
                return m_SpecificTutorial;
            }
        }
        private HeavyTutorial m_SpecificTutorial;

        #endregion // Data - Interface - Properties
    }
}
