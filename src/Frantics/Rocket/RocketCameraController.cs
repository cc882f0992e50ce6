/*
 * Switches the rocket scene's camera between fixed modules for the fox, start line, race,
 * assemble, item, part-over-player and tutorial views, and sets a focus target for each switch. It
 * manages the race module's tracked objects and keeps a race focus point following that module. It
 * also plays the start-line track animation and reports its length. The server scene context must
 * be injected in Awake before Start reads the tutorial flag.
 */
using System.Collections;
using System.Linq;
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Rocket
{
    public class RocketCameraController : BaseGameCameraController, IRocketSceneContextInjector
    {
        [SerializeField]
        private BaseCameraModule m_FoxModule;
        [SerializeField]
        private BaseCameraModule m_StartLineModule;
        [SerializeField]
        private RelativeTrackingCameraModule m_RaceModule;
        [SerializeField]
        private BaseCameraModule m_AssembleModule;
        [SerializeField]
        private BaseCameraModule m_ItemAssembleModule;
        [SerializeField]
        private BaseCameraModule m_PartOverPlayerModule;
        [SerializeField]
        private BaseCameraModule m_TutorialCamera;

        [SerializeField]
        private Transform m_RaceFocusPoint;

        #region IRocketSceneContextInjector

        public RocketServerSceneContext Rocket { get; set; }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
        }

        #endregion

        protected override void Start()
        {
            base.Start();

            // In the tutorial, the camera starts on the fox immediately, since the duration
            // defaults to 0.
            if (Rocket.Config.IsTutorial)
            {
                SwitchToFoxModule();
            }
        }

        private void Update()
        {
            // Follows the race camera in x and y but pins z to 0, so the focus target stays on the
            // track plane.
            m_RaceFocusPoint.position = new Vector3(m_RaceModule.cachedTransform.position.x, m_RaceModule.cachedTransform.position.y, 0);
        }

        public void SwitchToFoxModule(float duration = 0)
        {
            m_CameraEffectsController.FocusOnTarget(Rocket.Fox.FoxAnimator.transform, -1f);
            LoadModule(m_FoxModule, duration);
        }

        public void SwitchToStartLineModule(float duration = 4)
        {
            m_CameraEffectsController.FocusOnTarget(m_RaceFocusPoint, -1f);
            LoadModule(m_StartLineModule, duration);
        }

        /// <summary>
        /// Do start line track {roundNumber+1}
        /// </summary>
        public float PlayStartLineCameraAnimation(int roundNumber)
        {
            D.GameLog($"PlayStartLineCameraAnimation - roundNumber: {roundNumber}");
            var startLineAnimator = m_StartLineModule.GetComponent<Animator>();
            // Make sure animation is at start
            startLineAnimator.Play($"Track{roundNumber + 1}");
            // Advancing by float.Epsilon applies the Play call, so the clip info below describes
            // the new track rather than the previous state.
            startLineAnimator.Update(float.Epsilon);

            // Hack for finding out duration
            var currentClip = startLineAnimator.GetCurrentAnimatorClipInfo(0).FirstOrDefault();

            // Returns 0 when no clip is found, so callers waiting on the length do not wait at
            // all.
            return currentClip.clip != null ? currentClip.clip.length : 0;
        }

        public RelativeTrackingCameraModule GetRaceModule()
        {
            return m_RaceModule;
        }

        public void SwitchToRaceModule(float duration = 0.5f)
        {
            
            // Always adds a fixed 0.5 s delay before the blend starts.
            StartCoroutine(SwitchToRaceModule(duration, 0.5f));
        }

        private IEnumerator SwitchToRaceModule(float duration, float delay)
        {
            // Moves the race camera to the start line's height first, so the later blend does not
            // move vertically.
            m_RaceModule.cachedTransform.position = new Vector3(m_RaceModule.cachedTransform.position.x, m_StartLineModule.cachedTransform.position.y, m_RaceModule.cachedTransform.position.z);
            yield return new WaitForSeconds(delay);

            
            m_CameraEffectsController.FocusOnTarget(m_RaceFocusPoint, -1f);
            LoadModule(m_RaceModule, duration);
        }

        internal void SwitchToAssembleModule(float duration = 0)
        {
            // Passing null clears any focus target left by the fox, start-line or race views.
            m_CameraEffectsController.FocusOnTarget(null);
            LoadModule(m_AssembleModule, duration);
        }

        internal void SwitchToTutorialModule(float duration = 0)
        {
            m_CameraEffectsController.FocusOnTarget(null);
            LoadModule(m_TutorialCamera, duration);
        }

        public void SwitchToItemCamera(float duration = .5f)
        {
            m_CameraEffectsController.FocusOnTarget(null);
            LoadModule(m_ItemAssembleModule, duration);
        }

        public void SwitchToPartOverPlayerCamera(float duration = 0)
        {
            m_CameraEffectsController.FocusOnTarget(null);
            LoadModule(m_PartOverPlayerModule, duration);
        }


        public void TrackObject(GameObject obj)
        {
            m_RaceModule.AddTrackedObject(obj);
        }

        public void UntrackObject(GameObject obj, float delay = 2.5f)
        {
            StartCoroutine(DelayedUntrackObject(obj, delay));
        }

        public void UntrackAllObjects()
        {
            m_RaceModule.RemoveAllTrackedObjects();
        }

        private IEnumerator DelayedUntrackObject(GameObject obj, float delay)
        {
            yield return new WaitForSeconds(delay);

            // Objects are removed only if the race module is still current or next. Otherwise the
            // object stays tracked until UntrackAllObjects.
            if (NextOrCurrentModule == m_RaceModule)
            {
                m_RaceModule.RemoveTrackedObject(obj);
            }
        }
    }
}
