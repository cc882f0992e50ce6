/*
 * Camera controller for the BC auction. On start it takes over the hand-off from the previous
 * additive scene and continues with that scene's next or current module. It also offers 0.3-second
 * switches to the fox and bet modules.
 */
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Auction
{
	public class AuctionBCCameraController : AuctionCameraController {
		[SerializeField] private BaseCameraModule m_FoxModule;
		[SerializeField] private BaseCameraModule m_BetModule;

		protected override void Start() {
			base.Start();
			AdditiveHandOffInfo info = FlowManager.Instance.HandOffActiveScene();
			if(info != null) {
				m_StartModule = info.CameraController.NextOrCurrentModule;
				LoadModule(info.CameraController.NextOrCurrentModule);
			}
		}

		public void SwitchToBetModule()
		{
			LoadModule(m_BetModule, 0.3F);
		}
		public void SwitchToFoxModule()
		{
			LoadModule(m_FoxModule, 0.3F);
		}
	}
}
