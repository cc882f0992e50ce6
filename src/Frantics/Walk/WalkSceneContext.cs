/*
 * Server scene context for the walk level. It exposes its base members cast to walk types and
 * caches each on first access. The casts are explicit, so an object of another type throws
 * InvalidCastException when first read, while a null source stays null and is looked up again on
 * the next access.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;

namespace Frantics.Walk
{
    public class WalkSceneContext : ServerSceneContext
    {
        public override string LevelName { get { return "Walk"; } }

        private WalkRules m_WalkRules = null;
        public WalkRules WalkRules
        {
            get
            {
                if (m_WalkRules == null)
                {
                    m_WalkRules = (WalkRules)GameRules;
                }

                return m_WalkRules;
            }
        }

        private WalkGameState m_WalkGameState = null;
        public WalkGameState WalkGameState
        {
            get
            {
                if (m_WalkGameState == null)
                {
                    m_WalkGameState = (WalkGameState)GameState;
                }

                return m_WalkGameState;
            }
        }

        private WalkNetworking m_WalkNetworking = null;
        public WalkNetworking Networking
        {
            get
            {
                if (m_WalkNetworking == null)
                {
                    m_WalkNetworking = (WalkNetworking)LevelNetworking;
                }

                return m_WalkNetworking;
            }
        }

        /// <summary>
        /// Found among this object's children on first access.
        /// </summary>
        public WalkServerUI SpecificServerUI
        {
            get
            {
                if (m_SpecificServerUI == null)
                {
                    m_SpecificServerUI = GetComponentInChildren<WalkServerUI>();
                }

                return m_SpecificServerUI;
            }
        }

        private WalkServerUI m_SpecificServerUI = null;
    }
}
