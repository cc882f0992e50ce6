/*
 * Shows and hides a hint panel that slides vertically, driven by global ShowHintEvent and
 * HideHintEvent messages or by direct calls. Awake hides every frame and label, finds camera
 * effects and registers listeners. ShowHint stores the HintSetup, picks an animation row by the
 * setup's position, slides to the visible height, fills title and description, optionally turns on
 * blur and schedules an automatic hide. HideHint slides to the hidden height and clears alpha and
 * the visible flag when done. The stored setup is shared state: language changes re-render from
 * it, and blur is switched off only if that setup asked for it.
 */
using System.Collections;
using DG.Tweening;
using LansaRex.CameraSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;
using System.Collections.Generic;
using System.Linq;
using LansaRex;
using LansaRex.BelmeLix;
using UnityEngine.Events.CustomEvents;

namespace Frantics.UI
{
    public class UIServerMessageWidget : BaseGameObject
    {
        /// <summary>
        /// Two title frame and text pairs: the big pair is used for titles longer than 13
        /// characters, the normal pair otherwise.
        /// </summary>
        [SerializeField, Header("Hint Frame")] private GameObject m_TitleFrame;
        [SerializeField] private TextMeshProUGUI m_TitleText;
        [SerializeField] private GameObject m_TitleFrameBig;
        [SerializeField] private TextMeshProUGUI m_TitleTextBig;
        /// <summary>
        /// Only one description label is shown at a time, chosen by whether a title exists; both
        /// receive the same hint text.
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_DescriptionTextWithTitle;
        [SerializeField] private TextMeshProUGUI m_DescriptionTextWithoutTitle;

        /// <summary>
        /// If left empty, Awake falls back to Camera.main; with neither, blur requests are ignored.
        /// </summary>
        [SerializeField, Header("Scene Objects")]
        private GameObject m_MainCamera;

        /// <summary>
        /// When false, the global show and hide events are ignored, but direct ShowHint and
        /// HideHint calls still work.
        /// </summary>
        public bool ReactToEvents = true;

        private CameraEffectsController m_CameraEffectsController;

        private HintSetup m_HintSetup;

        /// <summary>
        /// Added to the visible Y when the setup's HasTitle is false, so a description-only hint
        /// rests at a different height.
        /// </summary>
        [SerializeField] private float OffsetWithoutTitle = 40f;
        /// <summary>
        /// Slide duration in seconds for hiding, and for showing when the setup is animated.
        /// </summary>
        [SerializeField] private float AnimationDuration = 0.5f;

        /// <summary>
        /// Three anchored Y positions for one hint position: where the panel jumps before
        /// appearing, where it rests while shown, and where it slides when hiding.
        /// </summary>
        [System.Serializable]
        private class WidgetAnims
        {
            public HintSetup.HintPosition Position;

            public float YAppear;
            public float YVisible;
            public float YHide;
        }

        /// <summary>
        /// Looked up by the setup's hintPosition with the first entry as fallback, so the list must
        /// not be empty or GetCurrentAnim throws.
        /// </summary>
        [SerializeField] private List<WidgetAnims> m_Animations = new List<WidgetAnims>();

        private RectTransform m_RectTransform;
        private CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Delayed auto-hide sequence; killed and replaced on each ShowHint that reaches it.
        /// </summary>
        private Sequence m_CurrentHintSequence;

        /// <summary>
        /// Becomes true only when a show slide completes, and false when a hide slide completes.
        /// </summary>
        private bool m_Visible = false;

        
        public class ShowHintEvent : KNBaseEvent
        {
            public HintSetup m_setup;
        }
        
        public class HideHintEvent : KNBaseEvent
        {
            
        }

        /// <summary>
        /// Needs a RectTransform and CanvasGroup on the same object. Listeners are added here and
        /// removed only in OnDestroy, so they stay registered while the object is disabled.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_RectTransform = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();

            m_RectTransform.localPosition = Vector3.zero;
            m_RectTransform.localScale = Vector3.one;

            m_TitleFrame.SetActive(false);
            m_TitleFrameBig.SetActive(false);
            m_DescriptionTextWithTitle.transform.parent.gameObject.SetActive(false);
            m_DescriptionTextWithoutTitle.transform.parent.gameObject.SetActive(false);
            m_CanvasGroup.alpha = 0f;
            m_Visible = false;

            if (m_MainCamera == null && Camera.main != null)
            {
                m_MainCamera = Camera.main.gameObject;
            }

            if (m_MainCamera != null)
            {
                m_CameraEffectsController = m_MainCamera.GetComponent<CameraEffectsController>();
            }

            KNEvents.Instance.AddListener<ShowHintEvent>(OnShowHint);
            KNEvents.Instance.AddListener<HideHintEvent>(OnHideHint);
            KNEvents.Instance.AddListener<NapLoc.LanguageChangedEvent>(OnLanguageChanged);
        }

        /// <summary>
        /// Disabling the widget drops any blur the current hint requested.
        /// </summary>
        protected override void OnDisable()
        {
            HideBlurIfItWasEnabled();
            
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<ShowHintEvent>(OnShowHint);
            KNEvents.Instance.RemoveListener<HideHintEvent>(OnHideHint);
            KNEvents.Instance.RemoveListener<NapLoc.LanguageChangedEvent>(OnLanguageChanged);
            
            base.OnDestroy();
        }

        /// <summary>
        /// Turns blur off only if the stored setup requested it.
        /// </summary>
        void HideBlurIfItWasEnabled()
        {
            if (m_CameraEffectsController && m_HintSetup != null && m_HintSetup.blurEnabled)
            {
                m_CameraEffectsController.BlurEnabled = false;
            }
        }

        /// <summary>
        /// Re-renders title and description in the new language, but only while the hint is fully
        /// shown.
        /// </summary>
        private void OnLanguageChanged(NapLoc.LanguageChangedEvent e)
        {
            if (m_Visible)
            {
                SetTextAndColor();
            }
        }

        private void OnHideHint(HideHintEvent e)
        {
            if (ReactToEvents)
            {
                HideHint();
            }
        }

        /// <summary>
        /// Example: a setup whose hintPosition matches the second entry gets that entry; with no
        /// setup or no match, the first entry is used.
        /// </summary>
        private WidgetAnims GetCurrentAnim()
        {
            if (m_HintSetup == null)
            {
                return m_Animations.First();
            }

            var currentAnims = m_Animations.FirstOrDefault(a => a.Position == m_HintSetup.hintPosition);
            if (currentAnims == null)
            {
                currentAnims = m_Animations.First();
            }

            return currentAnims;
        }
        
        /// <summary>
        /// Runs whether or not the hint is visible, and drops blur at once rather than when the
        /// slide ends.
        /// </summary>
        [ContextMenu("HideHint")]
        public void HideHint()
        {
            m_RectTransform.DOAnchorPosY(GetCurrentAnim().YHide, AnimationDuration).SetEase(Ease.InOutBack)
                .OnComplete(() =>
                {
                    m_CanvasGroup.alpha = 0f;
                    m_Visible = false;
                });

            HideBlurIfItWasEnabled();
        }

        /// <summary>
        /// Context-menu entry that shows a fixed, animated sample hint.
        /// </summary>
        [ContextMenu("ShowHintAnimated")]
        private void TestShowHint()
        {
            ShowHint(new HintSetup
                    {
                        titleText = "Bla",
                        hintText = "Hola asdklke",
                        animated = true,
                    });
        }

        private void OnShowHint(ShowHintEvent e)
        {
            if (ReactToEvents)
            {
                ShowHint(e.m_setup);
            }
        }

        private string GenTitleText(string text)
        {
            return text.HTMLCapitalized(true);
        }

        /// <summary>
        /// Needs m_HintSetup set. Both title frames are hidden first so switching between long and
        /// short titles never leaves the other frame showing. Localization runs only when
        /// ShouldLocalize is set and the text is non-empty.
        /// </summary>
        private void SetTextAndColor()
        {
            m_TitleFrameBig.SetActive(false);
            m_TitleFrame.SetActive(false);

            string title = m_HintSetup.ShouldLocalize && !string.IsNullOrEmpty(m_HintSetup.titleText) ? m_HintSetup.titleText.NapLocalized() : m_HintSetup.titleText;
            string hint = m_HintSetup.ShouldLocalize && !string.IsNullOrEmpty(m_HintSetup.hintText) ? m_HintSetup.hintText.NapLocalized() : m_HintSetup.hintText;

            bool hasTitle = !string.IsNullOrEmpty(title);
            bool hasHint = !string.IsNullOrEmpty(hint);

            if (hasTitle)
            {

                GameObject frame;
                TextMeshProUGUI text;

                // Example: a 14-character title uses the big frame, 13 or fewer the normal one;
                // length is measured after localization.
                if (title.Length > 13)
                {
                    frame = m_TitleFrameBig;
                    text = m_TitleTextBig;
                }
                else
                {
                    frame = m_TitleFrame;
                    text = m_TitleText;
                }

                // Coroutines can only start on an active object, so when inactive the frame and
                // text are set at once instead.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(SetTitleText(frame, text, title));
                }
                else
                {
                    frame.SetActive(true);
                    text.SetNapText(GenTitleText(title));
                }

                // Tints child 0 of the frame, which must carry an Image, with the active game's UI
                // color.
                frame.transform.GetChild(0).GetComponent<Image>().color = FlowManager.Instance.GetActiveGame().UIColor;
            }
            
            if (m_CameraEffectsController && m_HintSetup.blurEnabled)
            {
                m_CameraEffectsController.BlurEnabled = true;
            }            

            // Example: title and hint both present shows the with-title label; hint only shows the
            // other; no hint hides both.
            m_DescriptionTextWithTitle.transform.parent.gameObject.SetActive(hasTitle && hasHint);
            m_DescriptionTextWithoutTitle.transform.parent.gameObject.SetActive(!hasTitle && hasHint);
            m_DescriptionTextWithTitle.SetNapText(hint);
            m_DescriptionTextWithoutTitle.SetNapText(hint);            
        }

        /// <summary>
        /// Does nothing while inactive. A null setup still clears blur from the previous hint and
        /// stores null before returning.
        /// </summary>
        public void ShowHint(HintSetup hintSetup)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            
            HideBlurIfItWasEnabled();

            m_HintSetup = hintSetup;
            
            if (m_HintSetup == null)
            {
                return;
            }
            
            // When not yet visible, the panel first jumps to YAppear so the slide starts from the
            // entry height; when already visible it slides from where it is.
            var pos = m_RectTransform.anchoredPosition;

            if (!m_Visible)
            {
                pos.y = GetCurrentAnim().YAppear;
                m_RectTransform.anchoredPosition = pos;
            }

            m_CanvasGroup.alpha = 1f;

            // Example: YVisible 100, no title and OffsetWithoutTitle 40 give a target of 140.
            float endPosition = GetCurrentAnim().YVisible + (m_HintSetup.HasTitle ? 0f : OffsetWithoutTitle);
            // Stops any running slide so an earlier hide can't move or fade out this hint.
            m_RectTransform.DOKill();
            // A non-animated setup uses zero duration, so the panel lands without a visible slide
            // while the completion callback still sets the final state and sound.
            m_RectTransform.DOAnchorPosY(endPosition, m_HintSetup.animated ? AnimationDuration : 0f).SetEase(Ease.InOutBack)
                .OnComplete(() =>
                {
                    m_CanvasGroup.alpha = 1f;
                    m_Visible = true;

                    // Reuses the captured pos, so X stays as it was when ShowHint began.
                    pos.y = endPosition;
                    m_RectTransform.anchoredPosition = pos;

                    if (m_HintSetup.playSound)
                    {
                        AudioHelper.PlayAudio(m_HintSetup.soundId);
                    }
                });

            // Cancels a pending auto-hide so it cannot hide this new hint early.
            if (m_CurrentHintSequence != null && m_CurrentHintSequence.IsActive())
            {
                m_CurrentHintSequence.Kill(false);
            }

            // A stayOnScreenTime of zero or less keeps the hint until hidden explicitly.
            if (m_HintSetup.stayOnScreenTime > 0f)
            {
                m_CurrentHintSequence = DOTween.Sequence()
                    .AppendInterval(m_HintSetup.stayOnScreenTime)
                    .AppendCallback(HideHint);
            }

            SetTextAndColor();
        }

        /// <summary>
        /// Sets the text.
        /// NOTE: Make sure to activate the gameobject before you call this,
        /// otherwise you will see missing glyph symbols in the text or nothing at all.
        /// Unity seems to disable the vertices of whatever it's applied to when the gameobject is deactivated.
        /// </summary>
        private IEnumerator SetTitleText(GameObject frame, TextMeshProUGUI text, string message)
        {
            frame.SetActive(true);

            //Let it pop in in one frame
            yield return null;


            if (text != null)
            {
                text.SetNapText(GenTitleText(message));

                //Give it one more frame to update the textmesh
                yield return null;

                //Unity's massive bug
                text.SetAllDirty();
            }
        }
    }
}
