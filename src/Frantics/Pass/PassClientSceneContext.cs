/*
 * Client scene context for Pass. It offers Pass-typed views of the base GameRules and
 * LevelNetworking, plus the PassClientUI found among its children, each cast or looked up on first
 * access and then cached. The static Inject extension lets a component find this context by
 * searching its own object and ancestors.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Pass
{
    public class PassClientSceneContext : ClientSceneContext
    {
        public override string LevelName => "Pass";

        public PassRules PassRules
        {
            get 
            {
                if(m_PassRules == null)
                {
                    // This is a direct cast, so a GameRules of another type throws
                    // InvalidCastException. A null GameRules leaves the field null, and the cast
                    // is tried again on the next access.
                    m_PassRules = (PassRules)GameRules;
                }
                return m_PassRules; 
            }
        }
        public PassNetworking SpecificNetworking
        {
            get 
            {
                if(m_PassNetworking == null)
                {
                    m_PassNetworking = (PassNetworking)LevelNetworking;
                }
                return m_PassNetworking; 
            }
        }

        public PassClientUI SpecificClientUI
        {
            get
            {
                if (m_SpecificClientUI == null)
                {
                    // If no PassClientUI is found, the result is null and the search runs again on
                    // the next access.
                    m_SpecificClientUI = GetComponentInChildren<PassClientUI>();
                }
                return m_SpecificClientUI;
            }
        }

        private PassRules m_PassRules;
        private PassNetworking m_PassNetworking;
        private PassClientUI m_SpecificClientUI;
    }

    public static class PassClientSceneContextInjector
    {
        public static void Inject(this IPassClientSceneContextInjector context, GameObject gameObject)
        {
            // GetComponentInParent checks the object itself, then its ancestors. When nothing is
            // found, a warning is logged and the property stays null.
            context.PassClientSceneContext = gameObject.GetComponentInParent<PassClientSceneContext>();
            if(context.PassClientSceneContext == null)
            {
                D.CoreWarning("Missing " + typeof(PassClientSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
