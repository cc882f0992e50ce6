/*
 * Gives the lobby's server code its rules, game state, player manager, networking, server UI and
 * camera controller as their lobby-specific types. Each getter converts or looks up the base
 * reference on first read and keeps the result in a private field. Later reads return that field.
 * The null checks use Unity's overloaded equality, so a destroyed cached component counts as null
 * and is looked up again.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Cust
{
    /// <summary>
    /// Server scene context of the lobby: it gives access to the lobby's managers. The casts are
    /// done once and cached; they assume the scene was set up with the Cust types.
    /// </summary>
    public class CustSceneContext : ServerSceneContext
    {
        public override string LevelName { get { return "Cust"; } }

        private CustRules m_CustRules = null;
        public CustRules CustRules
        {
            get
            {
                if (m_CustRules == null)
                {
                    // A direct cast throws InvalidCastException when the rules are not a
                    // CustRules. A null GameRules leaves the field null, so the cast is retried on
                    // the next read.
                    m_CustRules = (CustRules)GameRules;
                }

                return m_CustRules;
            }
        }

        private CustGameState m_CustGameState = null;
        public CustGameState CustGameState
        {
            get
            {
                if (m_CustGameState == null)
                {
                    m_CustGameState = (CustGameState)GameState;
                }

                return m_CustGameState;
            }
        }

        private CustPlayerManager m_CustPlayerManager = null;
        public CustPlayerManager CustPlayerManager
        {
            get
            {
                if (m_CustPlayerManager == null)
                {
                    m_CustPlayerManager = (CustPlayerManager)PlayerManager;
                }

                return m_CustPlayerManager;
            }
        }

        private CustNetworking m_CustNetworking = null;
        public CustNetworking Networking
        {
            get
            {
                if (m_CustNetworking == null)
                {
                    m_CustNetworking = (CustNetworking)LevelNetworking;
                }

                return m_CustNetworking;
            }
        }

        private CustServerUI m_CustServerUI = null;
        /// <summary>
        /// Looked up in children, inactive ones included, on first use and cached.
        /// </summary>
        public CustServerUI CustServerUI
        {
            get
            {
                if (m_CustServerUI == null)
                {
                    // Passing true includes inactive children, so the UI is found even while its
                    // object is hidden. If there is none, the search repeats on every read.
                    m_CustServerUI = GetComponentInChildren<CustServerUI>(true);
                }

                return m_CustServerUI;
            }
        }

        private CustCameraController m_CustCameraController = null;
        public CustCameraController CustCameraController
        {
            get
            {
                if (m_CustCameraController == null)
                {
                    // This uses as, so a controller of another type yields null instead of
                    // throwing.
                    m_CustCameraController = CameraController as CustCameraController;
                }

                return m_CustCameraController;
            }
        }
    }
}
