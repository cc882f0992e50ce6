/*
 * Server-side scene context for Chu. It exposes the base context's rules, game state, level
 * networking and player manager as their Chu types, casting each once and caching the result. It
 * also holds inspector-set scene references and child components found on first use. The extension
 * at the bottom lets any component implementing IChuSceneContextInjector find this context on its
 * own object or its parents and store it in its ChuSceneContext property.
 */
using Frantics.Chu;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Chu
{
    public class ChuServerSceneContext : ServerSceneContext
    {
        public override string LevelName { get { return "Chu"; } }

        private ChuRules m_ChuRules;
        /// <summary>
        /// The explicit cast throws if the base GameRules object is not a ChuRules. A null base
        /// value casts to null, which leaves the cache empty, so the next read tries again.
        /// </summary>
        public ChuRules ChuRules
        {
            get
            {
                if (m_ChuRules == null)
                {
                    m_ChuRules = (ChuRules)GameRules;
                }
                return m_ChuRules;
            }
        }

        private ChuGameState m_SpecificGameState;
        /// <summary>
        /// Same cast-and-cache pattern as ChuRules, applied here to GameState and below to
        /// LevelNetworking and PlayerManager.
        /// </summary>
        public ChuGameState SpecificGameState
        {
            get
            {
                if (m_SpecificGameState == null)
                {
                    m_SpecificGameState = (ChuGameState)GameState;
                }
                return m_SpecificGameState;
            }
        }

        private ChuNetworking m_ChuNetworking;
        public ChuNetworking SpecificNetworking
        {
            get
            {
                if (m_ChuNetworking == null)
                {
                    m_ChuNetworking = (ChuNetworking)LevelNetworking;
                }
                return m_ChuNetworking;
            }
        }

        private ChuPlayerManager m_SpecificPlayerManager;
        public ChuPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    m_SpecificPlayerManager = (ChuPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
            }
        }

        private ChuServerUI m_SpecificServerUI;
        public ChuServerUI SpecificServerUI
        {
            get
            {
                // GetComponentInChildren without arguments skips inactive objects, so while the UI
                // sits on an inactive child this stays null and is searched for again on each
                // read.
                if (m_SpecificServerUI == null)
                {
                    m_SpecificServerUI = GetComponentInChildren<ChuServerUI>();
                }
                return m_SpecificServerUI;
            }
        }

        [SerializeField]
        private Transform m_PlayerMovementDirReference;
        public Transform PlayerMovementDirReference
        {
            get
            {
                return m_PlayerMovementDirReference;
            }
        }

        [SerializeField]
        private ChuPlayerMovementFrame m_PlayerMovementFrame;
        public ChuPlayerMovementFrame PlayerMovementFrame
        {
            get
            {
                return m_PlayerMovementFrame;
            }
        }

        [SerializeField]
        private ChuLevelManager m_LevelManager;
        public ChuLevelManager LevelManager
        {
            get
            {
                return m_LevelManager;
            }
        }

        private ChuTutorial m_ChuTutorial;
        public ChuTutorial ChuTutorial
        {
            get
            {
                if (m_ChuTutorial == null)
                {
                    m_ChuTutorial = GetComponentInChildren<ChuTutorial>();
                }
                return m_ChuTutorial;
            }
        }
    }

    public static class IChuSceneContextInjectorExtensions
    {
        public static void Inject(this IChuSceneContextInjector context, GameObject gameObject)
        {
            // Passing true lets the search include inactive objects; the component's own
            // GameObject is checked before its parents.
            context.ChuSceneContext = gameObject.GetComponentInParent<ChuServerSceneContext>(true);
            if (context.ChuSceneContext == null)
            {
                // When no context is found, a warning is logged and the property is left null.
                D.GameWarning("Missing " + typeof(ChuServerSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
