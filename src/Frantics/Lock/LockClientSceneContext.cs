/*
 * Lock client scene context: it reports the level name "Lock" and offers typed, cached access to
 * the rules, networking and client UI. Rules and networking are cast from the base objects on
 * first access and throw if those are another type. The UI is searched for among child components,
 * and the search repeats on each access until one is found.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Lock
{
    public class LockClientSceneContext : ClientSceneContext
    {
        private LockRules m_LockRules;
        public  override string LevelName
        {
            get
            {
                return "Lock";
            }
        }

        public LockRules LockRules
        {
            get
            {
                if(m_LockRules == null)
                {
                    m_LockRules = ((LockRules)GameRules);
                }

                return m_LockRules;
            }
        }

        private LockNetworking m_LockNetworking;
        public LockNetworking SpecificNetworking
        {
            get
            {
                if(m_LockNetworking == null)
                {
                    m_LockNetworking = ((LockNetworking)LevelNetworking);
                }
                return m_LockNetworking;
            }
        }

        private LockClientUI m_SpecificClientUI;
        public LockClientUI SpecificClientUI
        {
            get
            {
                if(m_SpecificClientUI == null)
                {
                    m_SpecificClientUI = GetComponentInChildren<LockClientUI>();
                }
                return m_SpecificClientUI;
            }
        }
    }
}
