/*
 * Heavy-specific client UI. Its only added behavior is resolving the client scene context from its
 * parents on Awake.
 */
using Frantics.UIClient;
using UnityEngine;

using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyClientUI : UIClientGameSpecific, IHeavyClientSceneContextInjector
    {
        public HeavyClientSceneContext HeavyClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            HeavyClientSceneContextInjector.Inject(this, gameObject);
        }
    }
}
