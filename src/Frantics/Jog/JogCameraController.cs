/*
 * Switches the Jog camera between views of the fox, a start view, the tracking game camera and a
 * short point-of-interest (POI) camera that is created when a player dies. LookAtFox and
 * SetStartCamera first destroy any leftover POI camera, so the next death builds a new one. Track
 * and untrack events pass objects on to the game camera. After a death, the POI module is loaded
 * and RestoreMainCameraAfterPOI is scheduled; it returns to the game camera unless an
 * AllPlayersDead event arrived first. Event listeners added in Start are removed in OnDestroy.
 */
using LansaRex.CameraSystem;
using Frantics.Core;
using GalvoNor;
using UnityEngine;
using UnityEngine.Networking;

namespace Frantics.Jog
{
    public class JogCameraController : BaseGameCameraController, IJogSceneContextInjector
    {
        // Serialized
        [SerializeField]
        private BaseTrackingCameraModule m_IntroFoxNearModule;
        [SerializeField]
        private BaseTrackingCameraModule m_IntroFoxFarModule;
        [SerializeField]
        private BaseTrackingCameraModule m_GameCamera;
        [SerializeField]
        private GameObject m_FollowObject;
        [SerializeField]
        private FadeOverlayAdditiveModule m_FadeModule;

        // Not serialized
        private FixedCameraModule m_POICamera;
        /// <summary>
        /// Set by the AllPlayersDead event and cleared by LookAtFox and SetStartCamera; while it is
        /// true, the scheduled restore keeps the POI view.
        /// </summary>
        private bool m_AllPlayersDied;

        public JogSceneContext JogSceneContext { get; set; }

        #region BaseCameraController

        protected override void Awake()
        {
            base.Awake();
            // SetStartCamera and SetGameCamera read JogSceneContext, so it must be set by the time
            // they run.
            this.Inject(gameObject);
        }

        protected override void Start()
        {
            base.Start();
            KNEvents.Instance.AddListener<JogPlayerManager.AllPlayersDead>(OnAllPlayersDead);
            KNEvents.Instance.AddListener<JogPlayer.PlayerDied>(OnPlayerDied);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<JogPlayerManager.AllPlayersDead>(OnAllPlayersDead);
            KNEvents.Instance.RemoveListener<JogPlayer.PlayerDied>(OnPlayerDied);
        }
        #endregion

        #region Public methods
         
        public void LookAtFox(bool near)
        {
            // Clearing the flag here lets a later death restore the game camera again.
            m_AllPlayersDied = false;
            if (m_POICamera != null)
            {
                Destroy(m_POICamera.gameObject);
                m_POICamera = null;
            }
            // The near flag picks the close or far fox module; JogRules supplies the transition
            // time and curve.
            LoadModule(near ? m_IntroFoxNearModule : m_IntroFoxFarModule, JogRules.Instance.CameraFoxTransitionTime, JogRules.Instance.CameraFoxCurve);
        }

        public void SetStartCamera()
        {
            D.GameLog("SetStartCamera", null);
            m_AllPlayersDied = false;
            if (m_POICamera != null)
            {
                Destroy(m_POICamera.gameObject);
                m_POICamera = null;
            }
            // Loads the inherited start module with a zero transition time and no curve.
            LoadModule(m_StartModule, 0f, null);
            this.JogSceneContext.CameraEffectsController.FocusOnTarget(m_FollowObject.transform, -1);
        }

        [ContextMenu("TriggerFade")]
        public void TriggerFadeModule()
        {
            // If the fade module is already loaded it only fires the fade again; otherwise it is
            // loaded as an additive module with -1f as its second argument.
            if (m_FadeModule.Loaded)
            {
                m_FadeModule.TriggerFade();
            }
            else
            {
                LoadAdditiveModule(m_FadeModule, -1f);
            }
        }

        [ContextMenu("SetGameCamera")]
        public void SetGameCamera()
        {
            D.GameLog("SetGameCamera", null);
            LoadModule(m_GameCamera, 1.5f, AnimationCurve.EaseInOut(0, 0, 1, 1));
            // The follow object is added with 100 as its second argument, while objects from track
            // events get 1f.
            m_GameCamera.AddTrackedObject(m_FollowObject, 100);
            this.JogSceneContext.CameraEffectsController.FocusOnTarget(m_FollowObject.transform, -1);
        }
        #endregion

        #region BaseModularCameraController
        protected override void OnTrackObject(TrackObjectEvent e)
        {
            base.OnTrackObject(e);
            m_GameCamera.AddTrackedObject(e.obj, 1f);
        }

        protected override void OnUntrackObject(UntrackObjectEvent e)
        {
            base.OnUntrackObject(e);
            m_GameCamera.RemoveTrackedObject(e.obj);
        }
        #endregion
                
        private void OnAllPlayersDead(JogPlayerManager.AllPlayersDead e)
        {
            m_AllPlayersDied = true;
        }

        private void OnPlayerDied(JogPlayer.PlayerDied e)
        {
            // Don't init again if already in POI
            if (m_POICamera == null)
            {
                m_POICamera = CreatePOIModule(e.player.transform, JogRules.Instance.DeathCameraFOV);
                LoadModule(m_POICamera, JogRules.Instance.DeathSlowMoDuration * 0.05f, AnimationCurve.EaseInOut(0, 0, 1, 1));
                // Invoke finds the method by its string name, so renaming
                // RestoreMainCameraAfterPOI stops the restore without any compile error.
                Invoke("RestoreMainCameraAfterPOI", JogRules.Instance.DeathSlowMoDuration * 0.1f);
            }
            else
            {
                LoadModule(m_GameCamera, JogRules.Instance.DeathSlowMoDuration * 0.33f, AnimationCurve.EaseInOut(0, 0, 1, 1));
            }

            // The shake runs on every death, whichever branch ran.
            Shake(JogRules.Instance.DeathShakeIntensity, JogRules.Instance.DeathShakeDuration);
        }

        private void RestoreMainCameraAfterPOI()
        {
            // When all players have died, the POI camera stays loaded and m_POICamera keeps its
            // value until LookAtFox or SetStartCamera clears it.
            if(!m_AllPlayersDied)
            {
                LoadModule(m_GameCamera, JogRules.Instance.DeathSlowMoDuration * 0.1f, AnimationCurve.EaseInOut(0, 0, 1, 1));
                if (m_POICamera != null)
                {
                    Destroy(m_POICamera.gameObject);
                    m_POICamera = null;
                }
            }            
        }
    }
}
