/*
 * Hot-level client scene context, plus an extension method that lets a component find that context
 * in its own or a parent object.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Hot
{
    public class HotClientSceneContext : ClientSceneContext
    {
        private HotRules m_HotRules = null;

        public override string LevelName
        {
            get
            {
                return "Hot";
            }
        }

        public HotRules HotRules
        {
            get
            {
                // The cast from GameRules is done once and cached, and it throws if the rules are
                // not HotRules. If GameRules is null, the cached value stays null and the cast is
                // retried on the next read.
                if (m_HotRules == null)
                {
                    m_HotRules = (HotRules)this.GameRules;
                }
                return m_HotRules;
            }
        }
    }

    public static class HotClientSceneContextInjector
    {
        /// <summary>
        /// Looks up the nearest HotClientSceneContext on the object or its parents. When none
        /// exists, it logs a warning and leaves the property null.
        /// </summary>
        public static void Inject(this IHotClientSceneContextInjector context, GameObject gameObject)
        {
            context.HotClientSceneContext = gameObject.GetComponentInParent<HotClientSceneContext>();

            if (context.HotClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(HotClientSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
