/*
 * Scene context that names the level and exposes GameRules cast to KingsRules, cached after the
 * first successful read, plus an extension that finds this context among a GameObject's parents
 * and warns when it is absent.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Kings
{
    public class KingsClientSceneContext : ClientSceneContext
    {
        public override string LevelName { get { return "Kings"; } }

        private KingsRules m_KingsRules;
        public KingsRules KingsRules
        {
            get
            {
                if (m_KingsRules == null)
                {
                    // The explicit cast throws if GameRules is another rules type. A null result
                    // isn't cached, so it is read again on the next access.
                    m_KingsRules = (KingsRules)this.GameRules;
                }
                return m_KingsRules;
            }
        }
    }

    public static class KingsClientSceneContextInjector
    {
        public static void Inject(this IKingsClientSceneContextInjector context, GameObject gameObject)
        {
            context.KingsClientSceneContext = gameObject.GetComponentInParent<KingsClientSceneContext>();
            // Only a warning is logged here; the property is left null.
            if (context.KingsClientSceneContext == null)
            {
                D.GameWarning("Missing " + typeof(KingsClientSceneContext).Name + " in scene!");
                return;
            }
        }
    }
}
