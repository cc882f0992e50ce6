/*
 * A hold-to-skip button. Pressing starts a hold timer and a press sound. Each frame, Update turns
 * the held time into a fill amount, and once the fill is full it raises a skip event carrying this
 * game object. Releasing early, or disabling and re-enabling the object, resets the timer and
 * fill. The press sound's handle is released on pointer up or disable. ShowGlow drives a separate
 * glow animator and records that it was called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalvoNor;
using GalvoNor.Audio;

namespace Frantics.UI
{
    [RequireComponent(typeof(Button))]
    public class SkipButton : GalvoNor.ExtendedMonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Seconds the pointer must stay down before the skip fires; the fill is the held time
        /// divided by this.
        /// </summary>
        [SerializeField]
        private float m_HoldDurationToSkip;
        [SerializeField] private Animator m_GlowAnim;
    
        /// <summary>
        /// Set by any ShowGlow call made while the object is active, whichever value is passed.
        /// </summary>
        private bool m_HasShownGlow = false;
    
        private Button m_ThisButton;
        private ButtonFillController m_ButtonFillController;
    
        private bool m_IsButtonPressed = false;
        private float m_ButtonPressedDuration = 0.0f;
        /// <summary>
        /// Handle to the press sound, kept while pressing and released on pointer up, on disable,
        /// or before a new press replaces it.
        /// </summary>
        private AudioClipHandle m_EveryoneReadyAudioSource;
    
        private Animator m_Animator;

        public bool HasShownGlow
        {
            get
            {
                return m_HasShownGlow;
            }
        }
    
        public Button UIButton
        {
            get
            {
                if (m_ThisButton == null)
                {
                    m_ThisButton = GetComponent<Button>();
                }
                return m_ThisButton;
            }
        }
    
    
        protected override void Awake()
        {
            base.Awake();
            m_Animator = GetComponent<Animator>();
            // Needed on this object: OnEnable, Update and OnPointerUp call it without a null
            // check.
            m_ButtonFillController = GetComponent<ButtonFillController>();
        }
    
        protected override void OnEnable()
        {
            base.OnEnable();
            // Clears any hold that disabling interrupted, so a re-enabled button starts empty.
            m_IsButtonPressed = false;
            m_ButtonPressedDuration = 0.0f;
            m_ButtonFillController.SetFill(0.0f);
        }
    
        protected override void OnDisable()
        {
            base.OnDisable();
    
            if (m_EveryoneReadyAudioSource != null)
            {
                m_EveryoneReadyAudioSource = AudioClipHandle.ReleaseHandle(m_EveryoneReadyAudioSource);
            }
        }
    
        private void Update()
        {
            if (m_IsButtonPressed)
            {
                // Unscaled time keeps the hold progressing while Time.timeScale is zero. Example:
                // with a 2 second hold, 0.5 s held gives a fill of 0.25.
                m_ButtonPressedDuration += Time.unscaledDeltaTime;
                float normalizedFill = Mathf.Clamp01(m_ButtonPressedDuration / m_HoldDurationToSkip);
                m_ButtonFillController.SetFill(normalizedFill);
                if (normalizedFill >= 1.0f)
                {
                    KNEvents.Instance.Raise(new OnSkipButtonPressedEvent(gameObject));
                    // Clearing the flag makes the event fire once per press; the fill stays full
                    // until pointer up or re-enable resets it.
                    m_IsButtonPressed = false;
                    AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADYEND);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!UIButton.interactable) return;
    
            if (m_Animator != null)
            {
                m_Animator.SetBool("Interacted", true);
            }
    
            // Hides the glow, which also sets HasShownGlow.
            ShowGlow(false);
            m_ButtonPressedDuration = 0f;
            m_IsButtonPressed = true;
            // Releasing first keeps at most one press-sound handle held across repeated presses.
            if (m_EveryoneReadyAudioSource != null)
            {
                m_EveryoneReadyAudioSource = AudioClipHandle.ReleaseHandle(m_EveryoneReadyAudioSource);
            }
            m_EveryoneReadyAudioSource = AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADY);
        }
    
        public void OnPointerUp(PointerEventData eventData)
        {
            if (!UIButton.interactable) return;
    
            m_ButtonPressedDuration = 0.0f;
            m_IsButtonPressed = false;
            m_ButtonFillController.SetFill(0.0f);
            if (m_EveryoneReadyAudioSource != null)
            {
                m_EveryoneReadyAudioSource = AudioClipHandle.ReleaseHandle(m_EveryoneReadyAudioSource);
            }
        }
    
        public void ShowGlow(bool show)
        {
            if (!gameObject.activeSelf) return;
    
            if (m_GlowAnim)
            {
                m_GlowAnim.SetBool("Show", show);
            }
    
            m_HasShownGlow = true;
        }
    }
}
