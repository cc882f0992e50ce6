/*
 * Shakes the customization camera when the crate first lands and when its door explodes, and
 * starts on the fox-tail view. On request it blends between the fox close-up and the four-player
 * view by loading camera modules.
 */
using Frantics.Core;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Cust
{
    public class CustCameraController : BaseGameCameraController, ICustSceneContextInjector
    {
        [SerializeField]
        private BaseCameraModule m_4PlayerPositionModule;
		[SerializeField]
		private BaseCameraModule m_FoxPositionModule;

		[SerializeField]
		private BaseCameraModule m_FoxTailPositionModule;

		public CustSceneContext Cust { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(this.gameObject);
        }

        protected override void Start()
        {
            base.Start();

			KNEvents.Instance.AddListener<CustCreationBox.CrateFirstImpact>(OnCrateImpact);
			KNEvents.Instance.AddListener<CustCreationBox.ExplodeDoorEvent>(OnDoorExplode);

			LoadModule(m_FoxTailPositionModule);
		}
		
		private void OnCrateImpact(CustCreationBox.CrateFirstImpact e)
		{
			// The crate impact uses larger shake values (.5, .3) than the door explosion (.2, .2).
			Shake(.5f, .3f);
		}

		private void OnDoorExplode(CustCreationBox.ExplodeDoorEvent e)
		{
			Shake(.2f, .2f);
		}

        public void FocusOnFox(float time, bool onFox)
        {
            if(onFox)
            {
                LoadModule(m_FoxPositionModule, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
            } else
            {
                // Clears the effects controller's focus target before easing back to the group
                // view. Both directions blend over time seconds along a 0-to-1 ease-in-out curve.
                m_CameraEffectsController.FocusOnTarget(null, -1f);
                LoadModule(m_4PlayerPositionModule, time, AnimationCurve.EaseInOut(0, 0, 1, 1));
            }
        }
    }
}
