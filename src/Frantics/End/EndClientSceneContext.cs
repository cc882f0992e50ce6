/*
 * Client scene context for the End level, exposing the generic game rules and level networking as
 * their End-specific types, plus an extension that finds this context among a GameObject's
 * parents.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using UnityEngine;

namespace Frantics.End
{
    public class EndClientSceneContext : ClientSceneContext
    {
        private EndRules m_EndRules;
        private EndNetworking m_EndNetworking;

        public override string LevelName
        {
            get { return "End"; }
        }

        public EndRules EndRules
        {
            get
            {
                // Cast once and cached; a GameRules of another type throws InvalidCastException on
                // first access, and a null value is re-read on every call.
                if (m_EndRules == null)
                    m_EndRules = (EndRules)GameRules;
                return m_EndRules;
            }
        }
        
        public EndNetworking Networking
        {
            get
            {
                if ( m_EndNetworking == null)
                {
                    m_EndNetworking = (EndNetworking)LevelNetworking;
                }
                return m_EndNetworking;
            }
        }
    }

    public static class EndClientSceneContextInjector
    {
        public static void Inject(this IEndClientSceneContextInjector context, GameObject gameObject)
        {
            // GetComponentInParent checks the GameObject itself first and then its ancestors.
            context.EndClientSceneContext = gameObject.GetComponentInParent<EndClientSceneContext>();
            if (context.EndClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(EndSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
