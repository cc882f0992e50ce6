/*
 * Drives the fox character. On wake it attaches smooth look-at components to both eye bones and,
 * when the swing setup is on, starts the trapeze idle animation and treats the scene's camera
 * controller as the swing camera. PlayFoxSwingIntro runs the main sequence: it shows the trapeze
 * and reels it up in tweened steps to talking height, plays the intro clip through the drama
 * controller, then reels up past the exit height, hides the trapeze and hands the camera back to
 * gameplay. Eye methods point both eyes at the camera or at any object. Enabling and disabling the
 * component toggle the trapeze and the start-game subscription together.
 */
using DG.Tweening;
using Frantics.Core;
using GalvoNor;
using UnityEngine;
using LansaRex;
using System.Collections;
using System.Collections.Generic;

namespace Frantics.TheFox
{
    public class Fox : BaseGameObject, ISceneContextInjector
    {
        /// <summary>
        /// Awake searches the whole hierarchy under this transform for children with these names
        /// and adds a LookAtSmooth to each.
        /// </summary>
        public const string LEFT_EYE_NAME = "eye_l";
        public const string RIGHT_EYE_NAME = "eye_r";

        [SerializeField]
        protected FoxDramaController m_FoxDramaController;
        /// <summary>
        /// Logs an error when the serialized reference is unset, yet still returns the unset value
        /// rather than stopping.
        /// </summary>
        public FoxDramaController FoxDramaController
        {
            get
            {
                if (m_FoxDramaController == null)
                {
                    D.FoxError("Missing FoxDramaController in Fox.cs");
                }
                return m_FoxDramaController;
            }
        }

        protected Animator m_FoxAnimator;
        /// <summary>
        /// Fetched from the drama controller's object on first read and cached; later reads skip
        /// the lookup while the cached animator is non-null.
        /// </summary>
        public Animator FoxAnimator
        {
            get
            {
                if (m_FoxAnimator == null)
                {
                    m_FoxAnimator = FoxDramaController.GetComponent<Animator>();
                }
                return m_FoxAnimator;
            }
        }

        /// <summary>
        /// When set, Awake casts the scene camera controller to FoxOnSwingCameraController and
        /// fires the trapeze idle trigger.
        /// </summary>
        [SerializeField, Header("Trapez setup")]
        protected bool m_UseSwing;
        [SerializeField]
        protected Transform m_HeadBone;
        [SerializeField]
        protected Transform m_LookAtTarget;
        [SerializeField]
        protected AnimationCurve m_MoveToSceneCurve;


        protected List<Rigidbody> m_Rigidbodies;

        [SerializeField]
        protected Rigidbody m_FoxSwingParentBody;
        [SerializeField]
        protected GameObject m_Trapez;

        protected FoxOnSwingCameraController m_SwingCameraController;

        protected const float LOOK_AT_CAMERA_LERP_DURATION = .35f;

        /// <summary>
        /// Copied into both eyes' AngleLimits in Awake, so the two eyes share one limit.
        /// </summary>
        [SerializeField]
        protected Vector3 m_EyeCameraFollowAngleLimit;
        protected GameObject m_RightEye;
        protected GameObject m_LeftEye;
        protected LookAtSmooth m_RightEyeLookAt;
        protected LookAtSmooth m_LeftEyeLookAt;

        [SerializeField]
        protected Vector3 m_LookAtOffset = new Vector3(0, 0, -90);
        /// <summary>
        /// The y-value that will send the fox out of the dramaController
        /// </summary>
        [SerializeField]
        protected float m_FoxExitYPosition = 15;
        /// <summary>
        /// Height the entry reel loop climbs to; the loop stops once the trapeze's world Y is at or
        /// above this value.
        /// </summary>
        [SerializeField]
        protected float m_FoxTalkYPosition = 12.6f;

        /// <summary>
        /// Expected time it will take for fox intro to finish
        /// </summary>
        protected float DURATION_MOVE_TO_STAGE = 1.45f;

        /// <summary>
        /// Expected time it will take to take fox off stage
        /// </summary>
        protected float DURATION_HIDE_FROM_STAGE = 3.35f;

        /// <summary>
        /// Tuning for the two reel coroutines, as distances along world Y and times in seconds.
        /// Only the entry loop uses the step, step pause and end-drop values; the exit loop raises
        /// a fixed 5 units per pass instead of m_ReelStep.
        /// </summary>
        [Header("Reel down")]
        [SerializeField]
        private float m_ReelStep = 1.1f;
        [SerializeField]
        private float m_ReelStepDuration = .5f;

        [SerializeField]
        private float m_ReelStepFall = .2f;
        [SerializeField]
        private float m_ReelStepFallDuration = .3f;

        [SerializeField]
        private float m_ReelStepPause = .5f;
        [SerializeField]
        private float m_ReelFallReactionPaus = .3f;
        [SerializeField]
        private float m_ReelPullReactionPaus = .25f;

        [SerializeField]
        private float m_EndDrop = .1f;
        [SerializeField]
        private float m_EndDropDuration = .3f;

        [SerializeField]
        private float m_PauseAfterEndDrop = .2f;

        /// <summary>
        /// Awake's swing branch and the camera eye methods read this after Awake has called Inject.
        /// </summary>
        public ServerSceneContext SceneContext
        {
            get; set;
        }

        /// <summary>
        /// When true, FocusEyesOnCamera and StopFocusEyesOnCamera return at once; FocusEyesOn and
        /// StopFocusEyes do not check it.
        /// </summary>
        public bool IgnoreCameraFocus
        {
            get; set;
        }

        protected override void Awake()
        {
            base.Awake();

            // Comes before the swing branch below, which reads SceneContext.
            this.Inject(gameObject);

            if (m_UseSwing)
            {
                m_SwingCameraController = (FoxOnSwingCameraController)SceneContext.CameraController;
                FoxAnimator.SetTrigger("TRAPEZ_Idle");
            }

            m_RightEye = cachedTransform.FindRecursive(RIGHT_EYE_NAME).gameObject;
            m_LeftEye = cachedTransform.FindRecursive(LEFT_EYE_NAME).gameObject;

            m_RightEyeLookAt = m_RightEye.AddComponent<LookAtSmooth>();
            m_LeftEyeLookAt = m_LeftEye.AddComponent<LookAtSmooth>();

            // Both eyes get the same turn time, angle limits and wait-for-first-frame flag, so
            // they move in step.
            m_RightEyeLookAt.TimeToLookAt = m_LeftEyeLookAt.TimeToLookAt = LOOK_AT_CAMERA_LERP_DURATION;

            m_LeftEyeLookAt.AngleLimits = m_RightEyeLookAt.AngleLimits = m_EyeCameraFollowAngleLimit;

            m_LeftEyeLookAt.WaitForFirstAnimationFrame = m_RightEyeLookAt.WaitForFirstAnimationFrame = true;

            // Falls back to a scene-wide search by name when no head bone was assigned, which can
            // match an object outside this fox.
            if (m_HeadBone == null)
            {
                m_HeadBone = GameObject.Find("b_head").transform;
            }

        }

        /// <summary>
        /// Each pass fires the pull animation, dips the trapeze by m_ReelStepFall, then tweens it 5
        /// units up from wherever it then sits. DOMoveY only starts a tween, so the loop test reads
        /// a mid-tween height; with the defaults a pass lasts about 0.3 + 0.25 = 0.55 s of waits.
        /// </summary>
        private IEnumerator ReelUpTrapezExit()
        {
            while (m_Trapez.transform.position.y < m_FoxExitYPosition)
            {
                FoxAnimator.SetTrigger("TRAPEZ_Pull");
                yield return new WaitForSeconds(m_ReelFallReactionPaus);
                m_Trapez.transform.DOMoveY(m_Trapez.transform.position.y - m_ReelStepFall, m_ReelStepFallDuration).SetEase(Ease.OutSine);
                yield return new WaitForSeconds(m_ReelPullReactionPaus);
                m_Trapez.transform.DOMoveY(m_Trapez.transform.position.y + 5, m_ReelStepDuration).SetEase(Ease.OutSine);
                AudioHelper.PlayAudio(AudioList.Sounds.FLAP_SPINNER);
            }
            m_Trapez.SetActive(false);
            yield break;
        }

        /// <summary>
        /// Same pull, dip and rise cycle as the exit loop, but the rise is m_ReelStep and a
        /// settling drop follows each step. With the defaults each pass aims for 1.1 up less 0.2
        /// and 0.1 down, about 0.8 net, over 0.3 + 0.25 + 0.5 + 0.2 = 1.25 s of waits; from a start
        /// at 9.0 it takes roughly five passes to reach 12.6.
        /// </summary>
        private IEnumerator ReelUpTrapezEnter()
        {
            while (m_Trapez.transform.position.y < m_FoxTalkYPosition)
            {
                FoxAnimator.SetTrigger("TRAPEZ_Pull");
                yield return new WaitForSeconds(m_ReelFallReactionPaus);
                m_Trapez.transform.DOMoveY(m_Trapez.transform.position.y - m_ReelStepFall, m_ReelStepFallDuration).SetEase(Ease.OutSine);
                yield return new WaitForSeconds(m_ReelPullReactionPaus);
                m_Trapez.transform.DOMoveY(m_Trapez.transform.position.y + m_ReelStep, m_ReelStepDuration).SetEase(Ease.OutSine);
                AudioHelper.PlayAudio(AudioList.Sounds.FLAP_SPINNER);
                yield return new WaitForSeconds(m_ReelStepPause);
                m_Trapez.transform.DOMoveY(m_Trapez.transform.position.y - m_EndDrop, m_EndDropDuration).SetEase(Ease.OutSine);
                yield return new WaitForSeconds(m_PauseAfterEndDrop);
            }
            yield break;
        }

        /// <summary>
        /// Returns without change when camera focus is ignored or no scene context or modular
        /// camera is available; otherwise it aims both eyes at the camera object and starts their
        /// focus.
        /// </summary>
        public void FocusEyesOnCamera()
        {
            if (IgnoreCameraFocus)
            {
                return;
            }
            if (SceneContext == null || SceneContext.CameraController.ModularCamera == null)
            {
                return;
            }
            m_LeftEyeLookAt.LookAtObject = m_RightEyeLookAt.LookAtObject = SceneContext.CameraController.ModularCamera.gameObject;
            m_LeftEyeLookAt.StartFocus();
            m_RightEyeLookAt.StartFocus();
        }

        public void StopFocusEyesOnCamera()
        {
            if (IgnoreCameraFocus)
            {
                return;
            }
            m_LeftEyeLookAt.StopFocus();
            m_RightEyeLookAt.StopFocus();
        }

        /// <summary>
        /// Unlike the camera variants, this and StopFocusEyes act even when IgnoreCameraFocus is
        /// set.
        /// </summary>
        public void FocusEyesOn(GameObject focusGo)
        {
            m_LeftEyeLookAt.LookAtObject = m_RightEyeLookAt.LookAtObject = focusGo;
            m_LeftEyeLookAt.StartFocus();
            m_RightEyeLookAt.StartFocus();
        }

        public void StopFocusEyes()
        {
            m_LeftEyeLookAt.StopFocus();
            m_RightEyeLookAt.StopFocus();
        }

        /// <summary>
        /// The order matters: the entry reel must finish before the fixed stage wait and the intro
        /// clip, and the exit reel hides the trapeze before the gameplay camera is set with
        /// gameCameraTransition as its transition.
        /// </summary>
        public IEnumerator PlayFoxSwingIntro(float delay = 0, float gameCameraTransition = .4f)
        {
            yield return new WaitForSeconds(delay);
            if (m_UseSwing && m_Trapez != null)
            {
                m_Trapez.SetActive(true);
            }
            m_SwingCameraController.SetFoxIntroCamera(0);
            yield return StartCoroutine(ReelUpTrapezEnter());
            // Fixed wait of DURATION_MOVE_TO_STAGE (1.45 s) after the trapeze reaches talking
            // height and before the intro clip starts.
            yield return new WaitForSeconds(DURATION_MOVE_TO_STAGE);

            yield return StartCoroutine(FoxDramaController.PlayFoxClip("FoxIntro"));

            yield return StartCoroutine(ReelUpTrapezExit());
            
            m_SwingCameraController.SetGamePlayCamera(gameCameraTransition);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Trapez != null)
            {
                m_Trapez.SetActive(true);
            }
            // Added here and removed in OnDisable, so the start-game handler runs only while the
            // fox is enabled.
            KNEvents.Instance.AddListener<SceneLoader.StartGameEvent>(OnStartLevel);
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_Trapez != null)
            {
                m_Trapez.SetActive(false);
            }
            KNEvents.Instance.RemoveListener<SceneLoader.StartGameEvent>(OnStartLevel);
        }

        /// <summary>
        /// Only retargets both eyes at the camera; it does not call StartFocus and does not check
        /// IgnoreCameraFocus or a null context.
        /// </summary>
        private void OnStartLevel(SceneLoader.StartGameEvent e)
        {
            m_LeftEyeLookAt.LookAtObject = m_RightEyeLookAt.LookAtObject = SceneContext.CameraController.ModularCamera.gameObject;
        }

        /// <summary>
        /// Editor context-menu entry that plays the fox intro sound once.
        /// </summary>
        [ContextMenu("SoundTest")]
        public void SoundTest()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.AUCTION_FOX_INTRO);
        }
    }

}
