/*
 * Switches the ice level's camera between a player-tracking module, an intro module and a
 * coin-following module. Awake records the tracking module's starting pose and settings so that
 * SetMainCamera can restore them and re-add every tracked object after a coin shot. While a coin
 * is followed, the track and untrack handlers leave the tracking module alone, and SetMainCamera
 * later rebuilds its list.
 */
namespace Frantics.Ice
{
    using Core;
    using Dreamteck.Splines;
    using System;
    using LansaRex.CameraSystem;
    using Frantics;
    using UnityEngine;

    public class IceCameraController : BaseGameCameraController
    {
        private Vector3 m_OriginalTrackingPos = Vector3.zero;
        private Quaternion m_OriginalTrackingRot = Quaternion.identity;
        private BaseTrackingCameraModuleSettings m_OriginalTrackingSettings;
        [SerializeField]
        private float m_LookAtFoxTransitionTime = 1f;
        [SerializeField]
        private BaseCameraModule m_IntroFoxModule;
        [SerializeField]
        private BaseTrackingCameraModule m_TrackingModule;
        [SerializeField]
        private BaseTrackingCameraModule m_CoinModule;
        private bool m_TrackingCoin;
        [SerializeField]
        private float m_FollowCoinTransitionTime = 2f;
        [SerializeField]
        private float m_SetMainCameraTransitionTime = 2f;

        protected override void Awake()
        {
            // This snapshot is taken once; SetMainCamera restores it each time it is called.
            m_OriginalTrackingPos = m_TrackingModule.transform.position;
            m_OriginalTrackingRot = m_TrackingModule.transform.rotation;
            m_OriginalTrackingSettings = (BaseTrackingCameraModuleSettings)m_TrackingModule.GetCurrentSettings();
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        [ContextMenu("LoadTrackingModule")]
        public void LoadTrackingModule(float transitionTime = 1f)
        {
            LoadModule(m_TrackingModule, transitionTime, null);
        }

        [ContextMenu("LoadIntroFoxModule")]
        public void LoadIntroFoxModule(float transitionTime = 1f)
        {
            LoadModule(m_IntroFoxModule, transitionTime, null);
        }

        public void LoadCoinModule(float transitionTime = 1f)
        {
            LoadModule(m_CoinModule, transitionTime, null);
        }

        public void UntrackCoin()
        {
            if (m_TrackingCoin)
            {
                // This does not switch modules back; SetMainCamera does that.
                m_CoinModule.RemoveAllTrackedObjects();
                m_TrackingCoin = false;
            }
        }

        private void Update()
        {
        }

        public void LookAtFox()
        {
            LoadIntroFoxModule(m_LookAtFoxTransitionTime);
        }
        public void TrackCoin(GameObject coin)
        {
            LoadCoinModule(m_FollowCoinTransitionTime);
            // Clearing before adding makes the coin the only tracked object, even if TrackCoin is
            // called twice.
            m_CoinModule.RemoveAllTrackedObjects();
            BaseTrackingCameraModuleSettings coinSettings = (BaseTrackingCameraModuleSettings)m_CoinModule.GetCurrentSettings();
            m_CoinModule.LoadSettings(coinSettings);
            m_CoinModule.AddTrackedObject(coin, 1f);
            m_TrackingCoin = true;
        }

        public void SetMainCamera()
        {
            LoadTrackingModule(m_SetMainCameraTransitionTime);
            // The list is cleared and rebuilt from m_TrackedObjects with weight 1 each, so objects
            // reported while the coin was followed are included.
            m_TrackingModule.RemoveAllTrackedObjects();
            m_TrackingModule.transform.position = m_OriginalTrackingPos;
            m_TrackingModule.transform.rotation = m_OriginalTrackingRot;
            m_TrackingModule.LoadSettings(m_OriginalTrackingSettings);
            m_TrackingCoin = false;
            for (int i = 0; i < m_TrackedObjects.Count; i++)
            {
                GameObject obj = m_TrackedObjects[i];
                m_TrackingModule.AddTrackedObject(obj, 1f);
            }
        }

        protected override void OnTrackObject(TrackObjectEvent e)
        {
            // The membership check runs before the base handler, so a repeated track event adds
            // nothing. While a coin is followed nothing is added here; SetMainCamera re-adds
            // whatever m_TrackedObjects holds by then.
            if (!m_TrackedObjects.Contains(e.obj) && !m_TrackingCoin)
            {
                m_TrackingModule.AddTrackedObject(e.obj, 1f);
            }
            base.OnTrackObject(e);
        }

        protected override void OnUntrackObject(UntrackObjectEvent e)
        {
            if (m_TrackedObjects.Contains(e.obj) && !m_TrackingCoin)
            {
                // Removal is smoothed rather than immediate, and it is skipped while a coin is
                // followed because SetMainCamera rebuilds the list.
                m_TrackingModule.SmoothRemoveTrackedObject(e.obj);
            }
            base.OnUntrackObject(e);
        }
    }
}
