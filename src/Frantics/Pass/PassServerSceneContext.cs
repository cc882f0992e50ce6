/*
 * Server scene context for the Pass level. It exposes Pass-specific views of the generic base
 * members and holds the bomb, coin spawner and fall position set in the inspector. Most typed
 * properties cast or look up their base value once and cache it, so later reads skip the cast.
 */
using Frantics.Avatars;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using GalvoNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Debug = UnityDBG.D;

namespace Frantics.Pass
{
    public class PassServerSceneContext : ServerSceneContext
    {
        /// <summary>
        /// A cast that does not match throws InvalidCastException on first access. A null cache is
        /// retried on every read.
        /// </summary>
        private PassRules m_PassRules;
        public PassRules PassRules
        {
            get
            {
                if (m_PassRules == null)
                {
                    m_PassRules = (PassRules)GameRules;
                }
                return m_PassRules;
            }
        }
        private PassGameState m_SpecificGameState;
        public PassGameState SpecificGameState
        {
            get
            {
                if (m_SpecificGameState == null)
                {
                    m_SpecificGameState = (PassGameState)GameState;
                }
                return m_SpecificGameState;
            }
        }
        private PassNetworking m_PassNetworking;
        public PassNetworking SpecificNetworking
        {
            get
            {
                if (m_PassNetworking == null)
                {
                    m_PassNetworking = (PassNetworking)LevelNetworking;
                }
                return m_PassNetworking;
            }
        }
        private PassPlayerManager m_SpecificPlayerManager;
        public PassPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    m_SpecificPlayerManager = (PassPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
            }
        }
        private PassServerUI m_SpecificServerUI;
        public PassServerUI SpecificServerUI
        {
            get
            {
                if (m_SpecificServerUI == null)
                {
                    // GetComponentInChildren returns the first match and skips inactive objects by
                    // default. While nothing is found, the search repeats on each access.
                    m_SpecificServerUI = GetComponentInChildren<PassServerUI>();
                }
                return m_SpecificServerUI;
            }
        }
        /// <summary>
        /// Not cached: the cast runs on every call.
        /// </summary>
        public PassTutorial SpecificTutorial
        {
            get
            {
                return (PassTutorial)Tutorial;
            }
        }

        /// <summary>
        /// Assigned in the inspector. PassPlayerManager and PassTutorial read PassBomb without null
        /// checks.
        /// </summary>
        [SerializeField] private PassBomb m_PassBomb = null;
        [SerializeField] private PassCoinSpawner m_CoinSpawner = null;
        [SerializeField] private Transform m_FallPosition = null;

        public override string LevelName { get { return "Pass"; } }

        public PassBomb PassBomb { get { return m_PassBomb; } }
        public PassCoinSpawner CoinSpawner { get { return m_CoinSpawner; } }
        public Transform FallPosition { get { return m_FallPosition; } }
    }
}
