/*
 * Camera controller that, after the base Awake, looks on its own object and its parents for the
 * client scene context and stores it in GTBasicClientSceneContext.
 */
using Frantics.Core;

namespace Frantics.GTBasic
{
    public class GTBasicCameraController : BaseGameCameraController, IGTBasicClientSceneContextInjector
    {
        public GTBasicClientSceneContext GTBasicClientSceneContext { get; set; }
        protected override void Awake()
        {
            base.Awake();
            GTBasicClientSceneContextInjector.Inject(this, gameObject);
        }
    }
}
