/*
 * Switches the camera between gameplay, fox intro and win modules; each switch loads a module and
 * points depth-of-field focus at a matching target. The gameplay camera tracks every player object
 * plus the win meter object, but only after PlayersCreated hands it that list. Awake injects the
 * scene context before the base Awake runs, and Start focuses on the win meter.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using System.Collections.Generic;

using Frantics.Core;
using Frantics.PlayerComponents;
using LansaRex.CameraSystem;
using GalvoNor;




namespace Frantics.Kings
{
	public class KingsCameraController : Frantics.TheFox.FoxOnSwingCameraController, ISceneContextInjector
	{

        [SerializeField]
        GameObject m_WinMeterPIO;

        [SerializeField]
        RelativeTrackingCameraModule m_GameplayCamera;

        protected override void Awake()
        {
            // Injection comes first so SceneContext is set for base.Awake and later calls.
            SceneContextInjectorExtensions.Inject(this, gameObject);

            base.Awake();

            KNEvents.Instance.AddListener<Frantics.Core.SceneLoader.StartGameEvent>(OnStartLevel);
        }

        void OnStartLevel(Frantics.Core.SceneLoader.StartGameEvent e)
        {
            // Start-game events for other levels are ignored, and a matching level currently does
            // nothing further.
            if (e.LevelId != SceneContext.LevelId)
                return;
            
        }

        public void PlayersCreated()
        {
            List<GameObject> cameraTargets = SceneContext.PlayerManager.GetPlayerGameObjects();
            cameraTargets.Add(m_WinMeterPIO);

            // Must be called once players exist, otherwise the gameplay camera has no targets.
            m_GameplayCamera.Initialise(cameraTargets);
        }

        protected override void Start()
        {
            base.Start();

            SceneContext.CameraEffectsController.FocusOnTarget(m_WinMeterPIO.transform);

        }

        [Header("Fox intro Camera")]
        [SerializeField]
        private BaseCameraModule m_FoxIntroCameraModule;
        [SerializeField]
        private Transform m_Fox;

        [ContextMenu("SetWinCamera")]
        public void SetWinCamera(float duration = 0.5f)
        {
            // Unlike the other switches, this one defaults to a 0.5 second blend.
            LoadModule(m_WinCameraModule, duration);
            SceneContext.CameraEffectsController.FocusOnTarget(m_WinPOI);
        }

        [ContextMenu("SetFoxIntroCamera")]
        public override void SetFoxIntroCamera(float duration = 0.0f)
        {
            LoadModule(m_FoxIntroCameraModule, duration);
            SceneContext.CameraEffectsController.FocusOnTarget(m_Fox);
        }

        [ContextMenu("SetGamePlayCamera")]
        public override void SetGamePlayCamera(float duration = 0.0f)
        {
			LoadModule(m_GameplayCamera, duration);
			// Resets depth of field before refocusing on the win meter.
			SceneContext.CameraEffectsController.ResetDepthOfFieldSettings();
			SceneContext.CameraEffectsController.FocusOnTarget(m_WinMeterPIO.transform);
        }

        public void SetFocusAperture(float aperture)
        {
            DepthOfFieldModel.Settings dofSettings = SceneContext.CameraEffectsController.DepthOfFieldSettings;
            dofSettings.aperture = 0.4f;
            // The edited settings take effect only through this call, blended over 0.1 seconds.
            SceneContext.CameraEffectsController.SmoothChangeDepthOfFieldSettings(dofSettings, duration: 0.1f);
        }

        [Header("Win Camera")]
        [SerializeField]
        private BaseCameraModule m_WinCameraModule;
        [SerializeField]
        private Transform m_WinPOI;
	}
}
