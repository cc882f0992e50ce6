/*
 * Client scene context for the Chair level that exposes typed views of objects held by the base
 * context. Rules and networking are cast from GameRules and LevelNetworking and cached after first
 * use. The client UI is searched for among children until found, while the client manager is
 * looked up on every access.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Chair
{
    public class ChairClientSceneContext : ClientSceneContext
    {
        public override string LevelName { get { return "Chair"; } }

        private ChairRules m_ChairRules;
        private ChairNetworking m_ChairNetworking;
        private ChairClientUI m_ChairClientUI;

        public ChairRules ChairRules
        {
            get
            {
                if (m_ChairRules == null)
                {
                    // The cast throws if GameRules is not a ChairRules; the cached value is reused
                    // only once it is non-null.
                    m_ChairRules = (ChairRules)GameRules;
                }
                return m_ChairRules;
            }
        }

        public ChairNetworking Networking
        {
            get
            {
                if (m_ChairNetworking == null)
                {
                    m_ChairNetworking = (ChairNetworking)LevelNetworking;
                }
                return m_ChairNetworking;
            }
        }

        public ChairClientUI ChairClientUI
        {
            get
            {
                if (m_ChairClientUI == null)
                {
                    m_ChairClientUI = GetComponentInChildren<ChairClientUI>();
                }
                return m_ChairClientUI;
            }
        }

        public ChairClientManager ChairClientManager
        {
            get
            {
                // This is not cached, so each access runs GetComponent again.
                return GetComponent<ChairClientManager>();
            }
        }
    }
}
