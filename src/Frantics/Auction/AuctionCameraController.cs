/*
 * Adds three named camera switches on top of the base module loader: pillar and fox blend in 0.5
 * seconds, and the main camera blends in 1.5 seconds.
 */
using UnityEngine;
using Frantics.Core;
using LansaRex.CameraSystem;
using DG.Tweening;


namespace Frantics.Auction
{
    public class AuctionCameraController : BaseGameCameraController
    {
        [SerializeField, Header("Specific camera modules")] private BaseCameraModule m_PillarCamera;
        [SerializeField] private BaseCameraModule m_FoxCamera;
        [SerializeField] private BaseCameraModule m_MainCamera;

        /// <summary>
        /// AuctionBCCameraController overrides this and calls base.Start() before its hand-off
        /// logic.
        /// </summary>
        protected override void Start()
        {
            base.Start();
        }

        public void SwitchToPillarCamera()
        {
            LoadModule(m_PillarCamera, 0.5f);
        }

        public void SwitchToFoxCamera()
        {
            LoadModule(m_FoxCamera, 0.5f);
        }

        public void SwitchToMainCamera()
        {
            LoadModule(m_MainCamera, 1.5f);
        }
    }
}
