/*
 * Gives Walk client code typed, lazily cached access to the scene's game rules and networking, and
 * lets components find that context among their parent objects.
 */
using Frantics.Core;

using System.Reflection;

using UnityEngine;

namespace Frantics.Walk
{
    public class WalkClientSceneContext : ClientSceneContext
    {
        private WalkRules m_WalkRules;
        private WalkNetworking m_WalkNetworking;

        public override string LevelName { get { return "Walk"; } }

        public WalkRules WalkRules
        {
            get
            {
                // Casts on first use and caches the result. While the base value is null the cache
                // stays empty and the cast is retried on the next read. A base object of another
                // type throws InvalidCastException.
                if (m_WalkRules == null)
                {
                    m_WalkRules = (WalkRules)GameRules;
                }

                return m_WalkRules;
            }
        }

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
    }

    public static class WalkClientSceneContextInjector
    {
        public static void Inject(this IWalkClientSceneContextInjector context, GameObject gameObject)
        {
            // Searches this object and its ancestors. If nothing is found, only a warning is
            // logged and the property stays null.
            context.WalkClientSceneContext = gameObject.GetComponentInParent<WalkClientSceneContext>();
            if (context.WalkClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(WalkSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
