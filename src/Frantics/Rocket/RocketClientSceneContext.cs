/*
 * Gives client code in the rocket scene typed access to shared services. It casts the generic
 * GameRules and LevelNetworking to their rocket types, finds the rocket client UI among its
 * children, and caches each result on first access. An extension method lets any
 * IRocketClientSceneContextInjector find this context among its GameObject's parents and warns
 * when none exists.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Rocket
{
    public class RocketClientSceneContext : ClientSceneContext
    {
        private RocketRules m_RocketRules;
        private RocketNetworking m_RocketNetworking;
        private RocketClientUI m_SpecificClientUI;

        public override string LevelName
        {
            get { return "Rocket"; }
        }

        public RocketRules RocketRules
        {
            // Cast once and cached. An invalid cast throws on first access instead of returning
            // null.
            get { if (m_RocketRules == null) { m_RocketRules = (RocketRules)GameRules; } return m_RocketRules; }
        }

        public RocketNetworking SpecificNetworking
        {
            get { if (m_RocketNetworking == null) { m_RocketNetworking = (RocketNetworking)LevelNetworking; } return m_RocketNetworking; }
        }

        public RocketClientUI SpecificClientUI
        {
            get
            {
                if (m_SpecificClientUI == null)
                {
                    // A null result is not cached, so the child search repeats on every access
                    // until a RocketClientUI exists.
                    m_SpecificClientUI = GetComponentInChildren<RocketClientUI>();
                }
                return m_SpecificClientUI;
            }
        }
    }

    public static class RocketClientSceneContextInjector
    {
        public static void Inject(this IRocketClientSceneContextInjector context, GameObject gameObject)
        {
            // GetComponentInParent also checks the GameObject itself before walking up the
            // hierarchy.
            context.RocketClientSceneContext = gameObject.GetComponentInParent<RocketClientSceneContext>();

            if (context.RocketClientSceneContext == null)
            {
                // The property is left null after the warning, so any later use of the context
                // fails at that point.
                D.GameWarning($"Missing {typeof(RocketClientSceneContext).Name} in scene!");
            }
        }
    }
}
