/*
 * Server scene context for the prison level, exposing typed versions of the shared rules and
 * networking objects plus the prison server UI. Each property casts or searches on its first read
 * and caches the result. A cast throws InvalidCastException if the base object is another type.
 */
using Frantics.Core;
using Frantics.Networking;
using Frantics.PlayerComponents;
using Frantics.UIServer;
using GalvoNor;
using UnityEngine;

namespace Frantics.Prison
{
    public class PrisonSceneContext : ServerSceneContext
    {
        public override string LevelName { get { return "Prison"; } }

        private PrisonRules m_PrisonRules;
        public PrisonRules PrisonRules
        {
            get
            {
                if (m_PrisonRules == null)
                {
                    m_PrisonRules = (PrisonRules)GameRules;
                }
                return m_PrisonRules;
            }
        }

        private PrisonNetworking m_PrisonNetworking;
        public PrisonNetworking Networking
        {
            get
            {
                if (m_PrisonNetworking == null)
                {
                    m_PrisonNetworking = (PrisonNetworking)LevelNetworking;
                }
                return m_PrisonNetworking;
            }
        }

        private PrisonServerUI m_PrisonServerUI;
        public PrisonServerUI PrisonServerUI
        {
            get
            {
                if (m_PrisonServerUI == null)
                {
                    // GetComponentInChildren also searches this object itself; a null result is
                    // not cached, so the search repeats on the next read.
                    m_PrisonServerUI = GetComponentInChildren<PrisonServerUI>();
                }
                return m_PrisonServerUI;
            }
        }
    }
}
