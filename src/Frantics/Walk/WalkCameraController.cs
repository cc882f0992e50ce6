/*
 * Walk camera controller that loads its serialized fox camera module when FocusOnFox is called,
 * after injecting the Walk scene context in Awake.
 */
using UnityEngine;
using Frantics;
using Frantics.Core;
using LansaRex.CameraSystem;

namespace Frantics.Walk
{
	public class WalkCameraController : BaseGameCameraController, IWalkSceneContextInjector
    {
		[SerializeField] private BaseCameraModule m_FoxModule;

		public WalkSceneContext WalkSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
		}

		public void FocusOnFox(Transform fox)
		{
			LoadModule(m_FoxModule);
		}
    }
}
