/*
 * Shows subtitle lines for subtitled audio on the server screen. KNEvents audio start and stop
 * events feed item lists to a SubtitlePlayer, and the player's started and ended callbacks write
 * or clear the single text field. A full-game restart clears the player, the text and the spacer.
 * The subtitle box stays hidden while the server preference disables subtitles, and SetSubtitlePos
 * moves the anchor to the top or bottom edge.
 */
using GalvoNor;
using UnityEngine;

using Frantics.Subtitles;
using TMPro;
using UnityEngine.UI;

namespace Frantics.UIServer
{

    public class UISubtitles : BaseGameObject
    {
        /// <summary>
        /// Finds the first UISubtitles in the scene on first access and caches it; if none exists
        /// it stays null and the next access searches again.
        /// </summary>
        public static UISubtitles Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<UISubtitles>();
                }
                return m_instance;
            }
        }
        static UISubtitles m_instance = null;

        [SerializeField] TMP_Text m_SubtitlesText = default;
        [SerializeField] SubtitlePlayer m_SubPlayer = default;
        [SerializeField] GameObject m_SubtitleContent = default;
        /// <summary>
        /// Set on each audio-start event and read only for the localization-debug prefix on each
        /// line.
        /// </summary>
        private string m_FileName;

        [SerializeField] RectTransform m_Anchor = default;
        [SerializeField] SubtitlePosition m_SubtitlePos = default;
        [SerializeField] GameObject m_PraticeSignSpacer = default;
        [SerializeField] float m_OffsetFromEdge = 100;

        public bool PracticeSignShowing
        {
            set
            {
                if (m_PraticeSignSpacer)
                    m_PraticeSignSpacer.gameObject.SetActive(value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Applies the serialized position at startup so the anchor matches m_SubtitlePos
            // before any line is shown.
            SetSubtitlePos(m_SubtitlePos);
            KNEvents.Instance.AddListener<OnSubtitledAudioStarted>(OnSubtitledAudioStarted);
            KNEvents.Instance.AddListener<OnSubtitledAudioStopped>(OnSubtitledAudioStopped);
            KNEvents.Instance.AddListener<RestartFullGameEvent>(OnRestartFullGame);
            m_SubPlayer.OnSubtitleStarted += OnSubtitleStarted;
            m_SubPlayer.OnSubtitleEnded += OnSubtitleEnded;
        }

        void OnRestartFullGame(RestartFullGameEvent e)
        {
            m_SubPlayer.ClearSubtitles();
            RemoveVisibleSubtitles();
            PracticeSignShowing = false;
        }

        void OnSubtitleStarted(int index, string text)
        {
            // With subtitles disabled, the box is hidden and the text is left as is, so the player
            // keeps timing lines that never appear.
            if (!ServerPrefs.Instance.SubtitlesEnabled) 
            {
                m_SubtitleContent.gameObject.SetActive(false);
                return;
            }

            m_SubtitleContent.gameObject.SetActive(true);

            // Example: with both debug flags on, "Hi" first becomes "Hi Hi Hi" and then "[file] Hi
            // Hi Hi", because the prefix is added after the repetition.
            if (FranticsSettings.FlowConfig.LocalizationLongTextDebug)
            {
                //for testing extra long text paddign/fit stuff
                text = text + " " + text + " " + text;
            }
            if (FranticsSettings.FlowConfig.LocalizationDebug)
            {
                text = "[" + m_FileName + "] " + text;
            }
            
            m_SubtitlesText.SetNapText(text);
        }

        void OnSubtitleEnded(int index, string text)
        {
            RemoveSpecificSubtitle(text);
        }

        void OnSubtitledAudioStarted(OnSubtitledAudioStarted e)
        {
            m_FileName = e.FileName;

            m_SubPlayer.StartSubtitles(e.Items);
        }

        void OnSubtitledAudioStopped(OnSubtitledAudioStopped e)
        {
            m_SubPlayer.ClearSubtitles();
            RemoveVisibleSubtitles();
        }

        /// <summary>
        /// Clears the text only if the ending line is still the one displayed, so a line ending
        /// after a newer one has replaced it does not blank the newer line.
        /// </summary>
        void RemoveSpecificSubtitle(string text)
        {
            if (m_SubtitlesText.text == text)
            {
                RemoveVisibleSubtitles();
            }
        }

        void RemoveVisibleSubtitles()
        {
            m_SubtitleContent.gameObject.SetActive(false);
            if (ServerPrefs.Instance.SubtitlesEnabled)
                m_SubtitlesText.SetNapText(null);
        }

        public void SetSubtitleActive(bool active)
        {
            m_SubtitleContent.gameObject.SetActive(active);
        }

        public void SetSubtitlePos(SubtitlePosition subPos)
        {
            m_SubtitlePos = subPos;

            LayoutGroup m_LayoutGroup = m_Anchor.GetComponent<LayoutGroup>();

            // Example with the default offset of 100: DOWN puts anchors and pivot at bottom centre
            // and the position at (0, 100), which is 100 units above the bottom edge. UP mirrors
            // this with (0, -100) from the top. The layout group is optional and is only realigned
            // when present.
            switch (m_SubtitlePos)
            {
                case SubtitlePosition.DOWN:
                    m_Anchor.anchorMin = new Vector2(0.5f, 0f);
                    m_Anchor.anchorMax = new Vector2(0.5f, 0f);
                    m_Anchor.pivot = new Vector2(0.5f, 0f);
                    m_Anchor.anchoredPosition = new Vector2(0, m_OffsetFromEdge);
                    if (m_LayoutGroup) m_LayoutGroup.childAlignment = TextAnchor.LowerCenter;
                    break;
                case SubtitlePosition.UP:
                    m_Anchor.anchorMin = new Vector2(0.5f, 1f);
                    m_Anchor.anchorMax = new Vector2(0.5f, 1f);
                    m_Anchor.pivot = new Vector2(0.5f, 1f);
                    m_Anchor.anchoredPosition = new Vector2(0, -m_OffsetFromEdge);
                    if (m_LayoutGroup) m_LayoutGroup.childAlignment = TextAnchor.UpperCenter;
                    break;
            }
        }

    }
}
