/*
 * Client scene context for the Prison level, with typed, cached access to its rules and
 * networking. A companion extension lets any IPrisonClientSceneContextInjector find this context
 * among its GameObject's parents.
 */
using Frantics.Core;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor.Audio;
using UnityEngine;

using Debug = UnityDBG.D;

namespace Frantics.Prison
{
    public class PrisonClientSceneContext : ClientSceneContext
    {
        /// <summary>
        /// The rules are cast from GameRules on first access and cached. A cast that does not match
        /// throws, and a null result is retried on the next read.
        /// </summary>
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

        /// <summary>
        /// The level name here is "Prison".
        /// </summary>
        public override string LevelName { get { return "Prison"; } }
    }

    public static class PrisonClientSceneContextInjector
    {
        public static void Inject(this IPrisonClientSceneContextInjector context, GameObject gameObject)
        {
            // Without the includeInactive argument, GetComponentInParent skips inactive parents.
            // The property is set even when the search returns null.
            context.PrisonClientSceneContext = gameObject.GetComponentInParent<PrisonClientSceneContext>();

            if (context.PrisonClientSceneContext == null)
            {
                Debug.GameWarning("Missing " + typeof(PrisonSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
