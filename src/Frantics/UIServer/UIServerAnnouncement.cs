/*
 * Queues server announcements and shows them one at a time in a window that slides up from below.
 * PushAnnouncement appends a ServerAnnouncementSetup and starts the queue if nothing is on screen.
 * ShowNextAnnouncement takes the oldest entry, lays out its text, sprite or player avatar panel,
 * and calls Show. Show either snaps or tweens the window in, then schedules Hide after the setup's
 * duration. An animated Hide advances the queue when its slide-out completes. The
 * m_IsShowingAnnoucments flag is shared by these methods and Update, and PushAnnouncement checks
 * it so that pushing while an entry is on screen only queues.
 */
namespace Frantics.UIServer
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using System;
    using TMPro;
    using DG.Tweening;
    using Frantics.Core;  

    /// <summary>
    /// Describes one announcement. Each constructor sets AnnouncementType to match the fields it
    /// fills, so only the fields that type reads are set.
    /// </summary>
    [Serializable]
    public class ServerAnnouncementSetup
    {
        public string Message;
        public float Duration;
        public ServerAnnouncementType AnnouncementType;
        public Sprite SingleSprite;
        public string PlayerGuid;

        public ServerAnnouncementSetup(string message, float duration)
        {
            Message = message;
            Duration = duration;
            AnnouncementType = ServerAnnouncementType.TEXT_ONLY;
        }

        public ServerAnnouncementSetup(string message, Sprite sprite, float duration)
        {
            Message = message;
            SingleSprite = sprite;
            Duration = duration;
            AnnouncementType = ServerAnnouncementType.TEXT_AND_SPRITE;
        }

        /// <summary>
        /// When replacedByAI is true the type is REPLACED_BY_AI, otherwise REPLACED_BY_PLAYER. Both
        /// types show the player identified by playerGuid in an avatar panel.
        /// </summary>
        public ServerAnnouncementSetup(string message, string playerGuid, bool replacedByAI,  float duration)
        {
            Message = message;
            PlayerGuid = playerGuid;
            Duration = duration;
            AnnouncementType = replacedByAI ? ServerAnnouncementType.REPLACED_BY_AI : ServerAnnouncementType.REPLACED_BY_PLAYER;
        }
    }

    public class UIServerAnnouncement : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; later instances do not replace it.
        /// </summary>
        private static UIServerAnnouncement m_Instance = null;
        bool m_IsShowingAnnoucments = false;


        [SerializeField] HorizontalLayoutGroup m_LayoutGroup;
        [SerializeField] TextMeshProUGUI m_Text;
        [SerializeField] Image m_SingleSpriteImg;
        [SerializeField] UIServerAnnouncementAvatarWidget m_ReplacedByAIPanel;
        [SerializeField] UIServerAnnouncementAvatarWidget m_ReplacedByPlayerPanel;

        [SerializeField] RectTransform m_Window;

        /// <summary>
        /// Anchored Y positions of the window on screen and hidden. Show and Hide move between them
        /// over m_FlyInDuration in both directions.
        /// </summary>
        [SerializeField] float m_ShowYOffset = 100f;
        [SerializeField] float m_HideYOffset = -120f;

        [SerializeField] float m_ShowHideTime = 0.2f;
        [SerializeField] float m_FlyInDuration = 0.5f;

        Coroutine m_AutoHideRoutine;
        /// <summary>
        /// Duration and realtime stamp of the last Show, read by Update's fallback. A duration
        /// below zero turns the fallback off.
        /// </summary>
        float m_CurrentDuration;
        float m_LastShowTimeStamp;

        List<ServerAnnouncementSetup> m_AnnouncementQueue = new List<ServerAnnouncementSetup>();


        public static UIServerAnnouncement Instance
        {
            get
            {
                return m_Instance;
            }
        }

        protected void Awake()
        {
            if (m_Instance == null)
            {
                m_Instance = this;
            }

            // Starts the window at the hidden position. An immediate Hide leaves the queue and the
            // showing flag untouched.
            Hide(immediately: true);
        }

        void Update()
        {
            // Fallback that advances the queue if nothing else did within two seconds after the
            // duration ends. With duration 2, the animated hide finishes at 2 plus
            // m_FlyInDuration, which is before the 4 second limit. A duration of 0 schedules no
            // auto-hide, so that entry stays until this fires after 2 seconds. Realtime is used,
            // so the time scale does not delay it.
            if (m_IsShowingAnnoucments && m_CurrentDuration >= 0f && (Time.realtimeSinceStartup - m_LastShowTimeStamp) > m_CurrentDuration + 2f)
            {
                Hide(immediately: true);
                m_IsShowingAnnoucments = false;
                ShowNextAnnouncement();
            }
        }

        public void PushAnnouncement(ServerAnnouncementSetup setup)
        {
            m_AnnouncementQueue.Add(setup);

            if (!m_IsShowingAnnoucments)
            {
                ShowNextAnnouncement();
            }
        }

        void ShowNextAnnouncement()
        {
            if (m_AnnouncementQueue.Count == 0)
            {
                return;
            }

            // Get next from queue.
            ServerAnnouncementSetup setup = m_AnnouncementQueue[0];
            // Removing index 0 makes the list first-in, first-out.
            m_AnnouncementQueue.RemoveAt(0);

            RectOffset padding = m_LayoutGroup.padding;

            // Setup/reset UI.
            m_Text.SetNapText(setup.Message);

            // All optional visuals are turned off first so nothing from the previous announcement
            // stays visible. The switch turns back on only what this type needs.
            m_SingleSpriteImg.gameObject.SetActive(false);
            m_ReplacedByAIPanel.gameObject.SetActive(false);
            m_ReplacedByPlayerPanel.gameObject.SetActive(false);

            // Left padding makes room for the visual: 80 for text only, 200 with a sprite, 260 for
            // an avatar panel. A type not handled here keeps the padding set by the previous
            // announcement.
            switch(setup.AnnouncementType)
            {
                case ServerAnnouncementType.TEXT_ONLY:
                    padding.left = 80;
                    break;

                case ServerAnnouncementType.TEXT_AND_SPRITE:
                    m_SingleSpriteImg.gameObject.SetActive(true);
                    m_SingleSpriteImg.SetImageToSpriteFromAtlas(setup.SingleSprite);
                    padding.left = 200;
                    break;

                case ServerAnnouncementType.REPLACED_BY_AI:
                    padding.left = 260;
                    // With an empty PlayerGuid the panel stays hidden and only the padding
                    // changes, as in TEST_ReplacedByAIAnnouncement.
                    if (!String.IsNullOrEmpty(setup.PlayerGuid) )
                    {
                        m_ReplacedByAIPanel.ShowWidget(MyNetworkManager.Instance.GetPlayerData(setup.PlayerGuid));
                    }
                    break;

                case ServerAnnouncementType.REPLACED_BY_PLAYER:
                    padding.left = 260;
                    if (!String.IsNullOrEmpty(setup.PlayerGuid))
                    {
                        m_ReplacedByPlayerPanel.ShowWidget(MyNetworkManager.Instance.GetPlayerData(setup.PlayerGuid));
                    }
                    break;
            }

            m_LayoutGroup.padding = padding;

            Show(immediately: false, duration: setup.Duration);

            if (setup.AnnouncementType == ServerAnnouncementType.REPLACED_BY_AI)
            {
                // Yoyo with two loops scales up to 1.65 over 0.5 seconds, then back to the
                // starting scale over another 0.5 seconds.
                m_LayoutGroup.transform.DOScale(Vector3.one * 1.65f, 0.5f).SetLoops(2, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// A duration at or below zero schedules no auto-hide. The default of -1 also disables
        /// Update's fallback, so the window stays until Hide is called.
        /// </summary>
        public void Show(bool immediately = false, float duration = -1f)
        {
            gameObject.SetActive(true);
            m_IsShowingAnnoucments = true;

            if (immediately)
            {
                m_Window.anchoredPosition = new Vector2(0f, m_ShowYOffset);
            }
            else
            {
                m_Window.anchoredPosition = new Vector2(0f, m_HideYOffset);
                m_Window.DOAnchorPosY(m_ShowYOffset, m_FlyInDuration).SetEase(Ease.OutCubic);
            }

            // Auto hide
            if (duration > 0f)
            {
                if (m_AutoHideRoutine != null)
                {
                    StopCoroutine(m_AutoHideRoutine);
                }
                // The scheduled Hide uses the same immediately flag. An immediate Hide does not
                // advance the queue, so in that case Update's fallback does it.
                m_AutoHideRoutine = this.StartRealtimeDelayedAction(() =>
                {
                    Hide(immediately: immediately);
                }, duration);
            }

            // Store data for update hide.
            m_CurrentDuration = duration;
            m_LastShowTimeStamp = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Only the animated branch clears m_IsShowingAnnoucments and shows the next entry, in the
        /// tween's OnComplete. The immediate branch just moves the window.
        /// </summary>
        public void Hide(bool immediately = false)
        {
            if (m_AutoHideRoutine != null)
            {
                StopCoroutine(m_AutoHideRoutine);
            }

            if (immediately)
            {
                m_Window.anchoredPosition = new Vector2(0f, m_HideYOffset);
            }
            else
            {
                // The slide-out always starts from the shown position.
                m_Window.anchoredPosition = new Vector2(0f, m_ShowYOffset);
                m_Window.DOAnchorPosY(m_HideYOffset, m_FlyInDuration).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    m_IsShowingAnnoucments = false;
                    ShowNextAnnouncement();
                });
            }
        }

        /// <summary>
        /// ContextMenu entries run these from the component's inspector menu, each queuing a sample
        /// announcement of one type.
        /// </summary>
        [ContextMenu("TEST Text Announcement")]
        void TEST_TextAnnouncement()
        {
            PushAnnouncement(new ServerAnnouncementSetup("Wauw this is just a test!", 2f));
        }

        [ContextMenu("TEST Text and sprite Announcement")]
        void TEST_TextAndSpriteAnnouncement()
        {
            PushAnnouncement(new ServerAnnouncementSetup("Wauw and a sprite as well!", (Sprite)null, 2f));
        }

        [ContextMenu("TEST Replaced by AI Announcement")]
        void TEST_ReplacedByAIAnnouncement()
        {
            PushAnnouncement(new ServerAnnouncementSetup("Wauw, this is probably not working!", string.Empty, true, 2f));
        }
    }
}
