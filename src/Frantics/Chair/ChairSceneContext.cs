/*
 * Server scene context for the chair mode. It exposes the base context's rules, networking,
 * tutorial, game state and player manager as their chair-specific types, plus the server UI found
 * among its children. Each property casts or looks up its value once and caches the result in its
 * field.
 */
using UnityEngine;
using Frantics.UI;
using GalvoNor;
using Frantics.UIClient;
using Frantics.Core;

namespace Frantics.Chair
{
    public class ChairSceneContext : Frantics.Core.ServerSceneContext
    {
        /// <summary>
        /// Caches for the typed properties below; each stays null until it is first read.
        /// </summary>
        private ChairRules m_ChairRules;
        private ChairNetworking m_ChairNetworking;
        private ChairServerUI m_ChairServerUI;
        private ChairTutorial m_SpecificTutorial;
        private ChairGameState m_SpecificGameState;
        private ChairPlayerManager m_SpecificPlayerManager;

        public override string LevelName
        {
            get
            {
                return "Chair";
            }
        }

        public ChairRules ChairRules

        {
            get
            {
                if (m_ChairRules == null)
                {
                    // The cast throws if the scene's GameRules is not a ChairRules. A null base
                    // value leaves the cache empty, so the lookup repeats on the next read.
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

        public ChairServerUI ChairServerUI
        {
            get
            {
                if (m_ChairServerUI == null)
                {
                    // Searches this object and its children, so the ChairServerUI must sit under
                    // the context.
                    m_ChairServerUI = GetComponentInChildren<ChairServerUI>();
                }
                return m_ChairServerUI;
            }
        }
        public ChairTutorial SpecificTutorial
        {
            get
            {
                if (m_SpecificTutorial == null)
                {
                    m_SpecificTutorial = (ChairTutorial)Tutorial;
                }
                return m_SpecificTutorial;
            }
        }

        public ChairGameState SpecificGameState
        {
            get
            {
                if (m_SpecificGameState == null)
                {
                    m_SpecificGameState = (ChairGameState)GameState;
                }
                return m_SpecificGameState;
            }
        }

        public ChairPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    m_SpecificPlayerManager = (ChairPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
            }
        }
    }
}
