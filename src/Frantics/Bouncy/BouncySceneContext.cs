/*
 * Server-side scene context for the Bouncy level; each accessor resolves its object on first use
 * and caches it in a private field. Rules and tutorial are casts of the base GameRules and
 * Tutorial, so the scene must supply their Bouncy types. The managers are found among this
 * object's children.
 */
using GalvoNor;
using Frantics.Core;
using Frantics.UI;
using UnityEngine;

namespace Frantics.Bouncy {
    // Provides convenient access to various modules and components of a Bouncy game
    public class BouncySceneContext : ServerSceneContext {
        private BouncyRules m_BouncyRules;
        private BouncyDangerManager m_DangerManager;
        private BouncyDynamiteManager m_DynamiteManager;
        private BouncyTutorial m_SpecificTutorial;
        private BouncyLevelStageManager m_StageManager;

        public override string LevelName
        {
            get
            {
                // Fixed level name reported to the base context.
                return "Bouncy";
            }
        }

        public BouncyRules BouncyRules {
            get {
                if (m_BouncyRules == null) {
                    m_BouncyRules = (BouncyRules)GameRules;
                }

                return m_BouncyRules;
            }
        }

        public BouncyDangerManager DangerManager {
            get {
                // Only a found component is cached. A null result, such as a manager on an
                // inactive child that GetComponentInChildren skips, is searched for again on the
                // next access.
                if (m_DangerManager == null) {
                    m_DangerManager = GetComponentInChildren<BouncyDangerManager>();
                }
                return m_DangerManager;
            }
        }

        public BouncyDynamiteManager DynamiteManager {
            get {
                if(m_DynamiteManager == null) {
                    m_DynamiteManager = GetComponentInChildren<BouncyDynamiteManager>();
                }
                return m_DynamiteManager;
            }
        }

        public BouncyTutorial SpecificTutorial {
            get {
                if (m_SpecificTutorial == null) {
                    m_SpecificTutorial = (BouncyTutorial)Tutorial;
                }
                return m_SpecificTutorial;
            }
        }

        public BouncyLevelStageManager StageManager {
            get {
                if(m_StageManager == null) {
                    m_StageManager = GetComponentInChildren<BouncyLevelStageManager>();
                }
                return m_StageManager;
            }
        }
    }
}
