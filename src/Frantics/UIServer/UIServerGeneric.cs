/// <summary>
/// UI Server generic.
/// The TV's UI that every level shares: game timer, round intro/round/exit, times up, round and
/// game results, intro banner, practice sign, one avatar widget per player, message panel,
/// countdowns, tutorial animations and scaling images.
///
/// The widgets are created from the templates the scene gives this object. The game specific UI
/// (UIServerGameSpecific) is created from the settings, or found under this object, and reaches
/// these elements through its GenericUI.
/// </summary>

namespace Frantics.UIServer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using Frantics.Core;
    using Frantics.PlayerComponents;
    using Frantics.UI;
    using GalvoNor;
    using UnityEngine;

    public class UIServerGeneric : BaseGameObject, ISceneContextInjector
    {
        #region Variables

        [SerializeField, Header("Setup")]
        private UIServerSettings m_Setting = null;
        [SerializeField]
        private Canvas m_Canvas = null;
        [SerializeField]
        private Camera m_UICamera = null;
        [SerializeField]
        private RectTransform m_AvatarsPanel = null;
        [SerializeField]
        private RectTransform m_SpecificUIContainer = null;

        [SerializeField, Header("Widget templates")]
        private PlayerAvatarWidget m_AvatarWidgetPrefab = null;
        [SerializeField]
        private UIServerGameTimer m_GameTimerPrefab = null;
        [SerializeField]
        private UIRoundScoreScreen m_RoundScoreScreenPrefab = null;
        [SerializeField]
        private UIAnnouncer m_AnnouncerPrefab = null;
        [SerializeField]
        private UIServerRoundCount m_RoundCountPrefab = null;
        [SerializeField]
        private UIServerGameTitle m_GameTitlePrefab = null;
        [SerializeField]
        private UIPracticeSign m_PracticeSignPrefab = null;
        [SerializeField]
        private CountdownUI m_CountdownPrefab = null;
        [SerializeField]
        private UIServerMessageWidget m_MessageWidgetPrefab = null;
        [SerializeField]
        private UITutorialAnimation m_TutorialAnimationPrefab = null;
        [SerializeField]
        private UIServerImageScaleAnimation m_ScalingImagePrefab = null;
        [SerializeField]
        private DistanceIndicator m_DistanceIndicatorPrefab = null;

        [SerializeField, Header("Scene objects")]
        private CanvasGroup m_FadePanel = null;
        [SerializeField]
        private GameObject m_RemainingTimeLabel = null;

        [SerializeField, Header("Timings")]
        private bool m_SkipShowRemainingTimeOnRoundIntro = false;
        [SerializeField]
        private float m_WidgetModeAnimDuration = 0.3f;
        [SerializeField]
        private float m_IntroBannerShowDuration = 0.4f;
        [SerializeField]
        private float m_IntroBannerStayTime = 2f;
        [SerializeField]
        private float m_IntroBannerHideDuration = 0.3f;
        [SerializeField]
        private float m_RoundCountDuration = 1.5f;
        [SerializeField]
        private float m_RoundStartDuration = 0.3f;
        [SerializeField]
        private float m_ExitRoundDuration = 0.5f;
        [SerializeField]
        private float m_TimesUpStayTime = 1f;
        [SerializeField]
        private float m_RoundResultsStayTime = 1f;
        [SerializeField]
        private float m_GameResultsStayTime = 2f;
        [SerializeField]
        private float m_PracticeSignShowDuration = 1f;
        [SerializeField]
        private float m_PracticeSignStayTime = 0.5f;
        [SerializeField]
        private float m_PracticeSignToCornerDuration = 0.5f;
        [SerializeField]
        private float m_PracticeSignHideDuration = 0.3f;
        [SerializeField]
        private float m_ActionTimeoutDuration = 10f;
        [SerializeField]
        private string m_ActionTimeoutText = "GEN_Timer_Hurry_Up";
        [SerializeField]
        private string m_TimesUpText = "GEN_TimesUp";
        [SerializeField]
        private float m_TutorialAnimationMaxWait = 8f;

        private UIServerGameSpecific m_SpecificUI;

        private UIServerGameTimer m_GameTimer;
        private UIRoundScoreScreen m_RoundScoreScreen;
        private UIAnnouncer m_Announcer;
        private UIServerRoundCount m_RoundCount;
        private UIServerGameTitle m_GameTitle;
        private UIPracticeSign m_PracticeSign;
        private CountdownUI m_Countdown;
        private CountdownUI m_ActionTimeoutCountdown;
        private UIServerMessageWidget m_MessageWidget;
        private UITutorialAnimation m_TutorialAnimation;
        private DistanceIndicator m_DistanceIndicator;

        /// <summary>
        /// In the order of the player manager's players, so that a player index (as in
        /// OnPlayerGainedPointsEvent) is also the index of the player's widget.
        /// </summary>
        private List<PlayerAvatarWidget> m_AvatarWidgets = new List<PlayerAvatarWidget>();
        private Dictionary<string, PlayerAvatarWidget> m_AvatarWidgetsByGuid = new Dictionary<string, PlayerAvatarWidget>();
        private Dictionary<string, Vector3> m_RecordedWidgetPositions = new Dictionary<string, Vector3>();

        private AvatarWidgetMode m_WidgetMode = AvatarWidgetMode.HIDDEN;
        private Sequence m_WidgetModeSequence;
        private bool m_ScoreTableVisible = true;
        private bool m_SabotagesVisible = true;
        private bool m_AvatarPanelVisible = true;

        private Coroutine m_ActionTimeoutRoutine;
        private HintSetup m_RoundTip;
        private Sequence m_FadeSequence;

        #endregion // Variables

        #region Getters/Setters

        public ServerSceneContext SceneContext { get; set; }

        public UIServerSettings Setting { get { return m_Setting; } }

        public Canvas Canvas
        {
            get
            {
                if (m_Canvas == null)
                {
                    m_Canvas = GetComponentInChildren<Canvas>(true);
                }

                return m_Canvas;
            }
        }

        public Camera UICamera { get { return m_UICamera != null ? m_UICamera : Canvas != null ? Canvas.worldCamera : null; } }

        public RectTransform AvatarsPanel { get { return m_AvatarsPanel; } }

        public UIServerGameTimer GameTimer { get { return m_GameTimer; } }

        public UIRoundScoreScreen RoundScoreScreen { get { return m_RoundScoreScreen; } }

        public UIAnnouncer Announcer { get { return m_Announcer; } }

        public UIServerMessageWidget MessageWidget { get { return m_MessageWidget; } }

        public List<PlayerAvatarWidget> AvatarWidgets { get { return m_AvatarWidgets; } }

        public AvatarWidgetMode WidgetMode { get { return m_WidgetMode; } }

        /// <summary>
        /// The setup of the mode the widgets are in: the follow setup while following, the score
        /// table setup otherwise.
        /// </summary>
        public AvatarWidgetSetup WidgetSetup { get { return GetSetup(m_WidgetMode); } }

        public bool SkipShowRemainingTimeOnRoundIntro
        {
            get { return m_SkipShowRemainingTimeOnRoundIntro; }
            set { m_SkipShowRemainingTimeOnRoundIntro = value; }
        }

        /// <summary>
        /// The avatar widgets in the score table. Hiding it shrinks the widgets while they are in
        /// the score table; the settings can turn the table off for a game.
        /// </summary>
        public bool ScoreTableVisible
        {
            get { return m_ScoreTableVisible && !m_Setting.ScoreTableDisabled; }
            set
            {
                m_ScoreTableVisible = value;
                if (m_WidgetMode == AvatarWidgetMode.SCORE_TABLE)
                {
                    ApplyWidgetMode(m_WidgetMode, false, true);
                }
            }
        }

        public bool AvatarPanelVisible
        {
            get { return m_AvatarPanelVisible; }
            set
            {
                m_AvatarPanelVisible = value;
                if (m_AvatarsPanel != null)
                {
                    m_AvatarsPanel.gameObject.SetActive(value);
                }
            }
        }

        public bool MessagePanelVisible
        {
            get { return m_MessageWidget != null && m_MessageWidget.gameObject.activeSelf; }
            set
            {
                if (m_MessageWidget != null)
                {
                    m_MessageWidget.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Created from its template on first use; the games that use it set it up and show it.
        /// </summary>
        public DistanceIndicator DistanceIndicator
        {
            get
            {
                if (m_DistanceIndicator == null && m_DistanceIndicatorPrefab != null)
                {
                    m_DistanceIndicator = CreateWidget(m_DistanceIndicatorPrefab, true);
                }

                return m_DistanceIndicator;
            }
        }

        #endregion // Getters/Setters

        #region Unity

        /// <summary>
        /// Creates every widget once, so the game state and the player manager find them from
        /// their first frame on.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            if (m_Setting == null)
            {
                D.CoreWarning("UIServerGeneric: no settings given, using defaults");
                m_Setting = ScriptableObject.CreateInstance<UIServerSettings>();
            }
            m_Setting.Initialize();

            if (m_AvatarsPanel == null)
            {
                m_AvatarsPanel = CreatePanel("AvatarsPanel");
            }

            m_GameTimer = CreateWidget(m_GameTimerPrefab, true);
            if (m_GameTimer == null)
            {
                D.UIError("UIServerGeneric: no game timer template; the game state needs one");
            }
            m_RoundScoreScreen = CreateWidget(m_RoundScoreScreenPrefab, true);
            m_Announcer = CreateWidget(m_AnnouncerPrefab, true);
            m_RoundCount = CreateWidget(m_RoundCountPrefab, true);
            m_GameTitle = CreateWidget(m_GameTitlePrefab, false);
            m_PracticeSign = CreateWidget(m_PracticeSignPrefab, false);
            m_Countdown = CreateWidget(m_CountdownPrefab, false);
            m_ActionTimeoutCountdown = CreateWidget(m_CountdownPrefab, false);
            m_MessageWidget = CreateWidget(m_MessageWidgetPrefab, true);
            m_TutorialAnimation = CreateWidget(m_TutorialAnimationPrefab, true);

            if (m_RoundScoreScreen != null)
            {
                m_RoundScoreScreen.Announcer = m_Announcer;
                m_RoundScoreScreen.UICamera = UICamera;
            }

            if (m_FadePanel != null)
            {
                m_FadePanel.alpha = 0f;
                m_FadePanel.blocksRaycasts = false;
            }

            if (m_RemainingTimeLabel != null)
            {
                m_RemainingTimeLabel.SetActive(false);
            }

            CreateSpecificUI();

            m_WidgetMode = m_Setting.DefaultWidgetMode;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_WidgetModeSequence != null)
            {
                m_WidgetModeSequence.Kill();
            }

            if (m_FadeSequence != null)
            {
                m_FadeSequence.Kill();
            }
        }

        #endregion // Unity

        #region Game specific UI

        private void CreateSpecificUI()
        {
            if (m_Setting.SpecificUIPrefab != null)
            {
                Transform parent = m_SpecificUIContainer != null ? (Transform)m_SpecificUIContainer : Canvas != null ? Canvas.transform : cachedTransform;
                m_SpecificUI = Instantiate(m_Setting.SpecificUIPrefab, parent, false);
                m_SpecificUI.gameObject.SetActive(true);
            }
            else
            {
                m_SpecificUI = GetComponentInChildren<UIServerGameSpecific>(true);
                if (m_SpecificUI == null && SceneContext != null)
                {
                    m_SpecificUI = SceneContext.GetComponentInChildren<UIServerGameSpecific>(true);
                }
            }

            if (m_SpecificUI != null)
            {
                m_SpecificUI.GenericUI = this;
            }
        }

        /// <summary>
        /// Forwards a state of the game's own UI (its byte value) to the game specific UI.
        /// </summary>
        public void ChangeState(byte state)
        {
            if (m_SpecificUI == null)
            {
                D.UIError("UIServerGeneric: no game specific UI to change to state " + state);
                return;
            }

            m_SpecificUI.ChangeState((Enum)Enum.ToObject(typeof(SyncEnum), state));
        }

        #endregion // Game specific UI

        #region Avatar widgets

        /// <summary>
        /// The player's widget; it is created the first time a player of this level asks for it.
        /// </summary>
        public PlayerAvatarWidget GetPlayerAvatarWidget(PlayerData data)
        {
            if (data == null)
            {
                return null;
            }

            PlayerAvatarWidget widget;
            if (m_AvatarWidgetsByGuid.TryGetValue(data.Guid, out widget) && widget != null)
            {
                return widget;
            }

            // Only players of this level get a widget, and only while this UI runs: a player
            // being destroyed (or removed) does not bring its widget back.
            ServerPlayer player = FindPlayer(data.Guid);
            if (player == null || !isActiveAndEnabled)
            {
                return null;
            }

            return CreateAvatarWidget(player);
        }

        public void DestroyWidget(PlayerData data)
        {
            if (data == null)
            {
                return;
            }

            PlayerAvatarWidget widget;
            if (m_AvatarWidgetsByGuid.TryGetValue(data.Guid, out widget))
            {
                m_AvatarWidgetsByGuid.Remove(data.Guid);
                m_AvatarWidgets.Remove(widget);
                m_RecordedWidgetPositions.Remove(data.Guid);

                if (widget != null)
                {
                    Destroy(widget.gameObject);
                }

                D.UILog("UIServerGeneric: avatar widget of " + data.PlayerName + " destroyed");
            }
        }

        /// <summary>
        /// Brings the widgets in line with the player manager: one widget per player, in the
        /// players' order, in the current mode.
        /// </summary>
        /// <param name="shouldRecordPositions">keep where the widgets are now, so the mode change
        /// moves them from there</param>
        /// <param name="forceRefresh">set up every widget again even if nothing changed</param>
        /// <param name="skipSpeedEffect">place the widgets at once instead of moving them</param>
        public void RefreshPlayersWidgets(bool shouldRecordPositions, bool forceRefresh, bool skipSpeedEffect)
        {
            if (SceneContext == null || SceneContext.PlayerManager == null)
            {
                return;
            }

            // Widgets whose player went away (or which were destroyed with their player).
            List<string> gone = m_AvatarWidgetsByGuid
                .Where(kvp => kvp.Value == null || FindPlayer(kvp.Key) == null)
                .Select(kvp => kvp.Key)
                .ToList();
            foreach (string guid in gone)
            {
                PlayerAvatarWidget widget = m_AvatarWidgetsByGuid[guid];
                m_AvatarWidgetsByGuid.Remove(guid);
                m_RecordedWidgetPositions.Remove(guid);
                if (widget != null)
                {
                    Destroy(widget.gameObject);
                }
            }

            bool changed = gone.Count > 0;
            List<PlayerAvatarWidget> ordered = new List<PlayerAvatarWidget>();
            foreach (ServerPlayer player in SceneContext.PlayerManager.Players)
            {
                if (player == null || player.PlayerData == null)
                {
                    continue;
                }

                PlayerAvatarWidget widget;
                if (!m_AvatarWidgetsByGuid.TryGetValue(player.Guid, out widget) || widget == null)
                {
                    widget = CreateAvatarWidget(player);
                    changed = true;
                }

                if (widget != null)
                {
                    widget.Player = player.PlayerData;
                    ordered.Add(widget);
                }
            }

            changed |= !ordered.SequenceEqual(m_AvatarWidgets);
            m_AvatarWidgets.Clear();
            m_AvatarWidgets.AddRange(ordered);

            if (shouldRecordPositions)
            {
                m_RecordedWidgetPositions.Clear();
                foreach (PlayerAvatarWidget widget in m_AvatarWidgets)
                {
                    m_RecordedWidgetPositions[widget.Player.Guid] = widget.transform.position;
                }
            }

            if (changed || forceRefresh)
            {
                ApplyWidgetMode(m_WidgetMode, !skipSpeedEffect, true);
            }
        }

        /// <summary>
        /// Sets the mode the widgets are in without moving them, e.g. when they come from the
        /// previous scene; the next refresh places them for this mode.
        /// </summary>
        public void SetPreviousWidgetMode(AvatarWidgetMode mode)
        {
            m_WidgetMode = mode;
        }

        public Sequence AnimateChangeWidgetsMode(AvatarWidgetMode mode)
        {
            return ApplyWidgetMode(mode, true, false);
        }

        /// <summary>
        /// Places the widgets in the first mode at once and animates them into the second.
        /// </summary>
        public Sequence AnimateChangeWidgetsMode(AvatarWidgetMode fromMode, AvatarWidgetMode toMode)
        {
            ApplyWidgetMode(fromMode, false, true);
            return ApplyWidgetMode(toMode, true, true);
        }

        public void SetSabotagesVisible(bool show)
        {
            m_SabotagesVisible = show;
            foreach (PlayerAvatarWidget widget in m_AvatarWidgets)
            {
                widget.ShowSabotages = show;
            }
        }

        private PlayerAvatarWidget CreateAvatarWidget(ServerPlayer player)
        {
            if (m_AvatarWidgetPrefab == null)
            {
                D.UIError("UIServerGeneric: no avatar widget template");
                return null;
            }

            PlayerAvatarWidget widget = Instantiate(m_AvatarWidgetPrefab, m_AvatarsPanel, false);
            widget.name = "AvatarWidget_" + player.PlayerData.PlayerName;
            widget.gameObject.SetActive(true);
            widget.Player = player.PlayerData;
            widget.ShowSabotages = m_SabotagesVisible;

            UIFollower follower = widget.Follower;
            if (follower != null)
            {
                follower.GameObjectToFollow = player.transform;
            }

            m_AvatarWidgetsByGuid[player.Guid] = widget;
            if (!m_AvatarWidgets.Contains(widget))
            {
                m_AvatarWidgets.Add(widget);
            }

            SetupWidget(widget, m_WidgetMode, m_AvatarWidgets.IndexOf(widget), false);

            D.UILog("UIServerGeneric: avatar widget for " + player.PlayerData.PlayerName);
            return widget;
        }

        private AvatarWidgetSetup GetSetup(AvatarWidgetMode mode)
        {
            AvatarWidgetSetup setup = mode == AvatarWidgetMode.FOLLOWING ? m_Setting.FollowSetup : m_Setting.ScoreTableSetup;
            return setup ?? new AvatarWidgetSetup();
        }

        /// <summary>
        /// Puts every widget in the mode: hidden widgets shrink to nothing, score table widgets
        /// go to their slot of the score table, following widgets follow their player.
        /// </summary>
        private Sequence ApplyWidgetMode(AvatarWidgetMode mode, bool animate, bool force)
        {
            if (!force && mode == m_WidgetMode && (m_WidgetModeSequence == null || !m_WidgetModeSequence.IsActive()))
            {
                // Already there: a repeated call still puts stragglers in place, without moving.
                animate = false;
            }

            m_WidgetMode = mode;

            if (m_WidgetModeSequence != null)
            {
                m_WidgetModeSequence.Kill(true);
            }

            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < m_AvatarWidgets.Count; i++)
            {
                PlayerAvatarWidget widget = m_AvatarWidgets[i];
                if (widget == null)
                {
                    continue;
                }

                Tween move = SetupWidget(widget, mode, i, animate);
                if (move != null)
                {
                    sequence.Insert(0f, move);
                }
            }

            if (animate)
            {
                sequence.AppendInterval(m_WidgetModeAnimDuration);
            }

            m_WidgetModeSequence = sequence;
            return sequence;
        }

        private Tween SetupWidget(PlayerAvatarWidget widget, AvatarWidgetMode mode, int index, bool animate)
        {
            AvatarWidgetSetup setup = GetSetup(mode);
            UIFollower follower = widget.Follower;

            // Round results leave the widgets in the score screen's panel; every mode has them back
            // in the avatars panel.
            if (widget.transform.parent != m_AvatarsPanel)
            {
                widget.transform.SetParent(m_AvatarsPanel, true);
            }

            widget.Mode = setup.Mode;
            widget.AnimalMode = setup.AnimalMode;
            widget.ShowName = setup.ShowName;
            widget.ShowPhoto = setup.ShowPhoto;

            Tween move = null;
            Vector3 recorded;
            bool hasRecorded = m_RecordedWidgetPositions.TryGetValue(widget.Player != null ? widget.Player.Guid : string.Empty, out recorded);

            switch (mode)
            {
                case AvatarWidgetMode.HIDDEN:
                    if (follower != null)
                    {
                        follower.RunOnUpdate = false;
                    }
                    widget.WidgetScale = 0f;
                    break;

                case AvatarWidgetMode.SCORE_TABLE:
                    if (follower != null)
                    {
                        follower.RunOnUpdate = false;
                    }

                    if (m_RoundScoreScreen != null)
                    {
                        m_RoundScoreScreen.Spacing = setup.Spacing;
                    }

                    Vector3 slot = GetScoreTableSlotPosition(index, setup);
                    if (animate)
                    {
                        if (hasRecorded)
                        {
                            widget.transform.position = recorded;
                        }
                        move = widget.transform.DOMove(slot, m_WidgetModeAnimDuration);
                    }
                    else
                    {
                        widget.transform.position = slot;
                    }
                    widget.WidgetScale = ScoreTableVisible ? setup.WidgetScale : 0f;
                    break;

                case AvatarWidgetMode.FOLLOWING:
                    if (follower != null)
                    {
                        if (setup.UseCustomOffset)
                        {
                            follower.Offset = setup.FollowerOffset;
                        }
                        // The follower places the widget every frame from now on; placed at
                        // once here, the widget only grows into view.
                        follower.RunOnUpdate = true;
                        RectTransform rectTransform = widget.RectTransform;
                        if (rectTransform != null)
                        {
                            rectTransform.anchoredPosition = follower.CalculateScreenPosition();
                        }
                    }
                    widget.WidgetScale = setup.WidgetScale;
                    break;
            }

            return move;
        }

        /// <summary>
        /// The world position of the widget's slot in the score table: the round score screen's
        /// table when there is one, else a column in the avatars panel spaced by the setup.
        /// </summary>
        private Vector3 GetScoreTableSlotPosition(int index, AvatarWidgetSetup setup)
        {
            if (m_RoundScoreScreen != null)
            {
                return m_RoundScoreScreen.GetScoretablePosition(index);
            }

            return m_AvatarsPanel.TransformPoint(new Vector3(0f, index * setup.Spacing, 0f));
        }

        private ServerPlayer FindPlayer(string guid)
        {
            if (SceneContext == null || SceneContext.PlayerManager == null)
            {
                return null;
            }

            return SceneContext.PlayerManager.Players.Find(p => p != null && p.Guid == guid);
        }

        #endregion // Avatar widgets

        #region Game timer and round flow

        /// <summary>
        /// The game's title banner, as the game begins; a practice game also gets its practice
        /// sign.
        /// </summary>
        public IEnumerator GameIntroBanner()
        {
            if (m_GameTitle != null && SceneContext != null)
            {
                MiniGame game = SceneContext.MiniGame;
                string titleText = string.IsNullOrEmpty(game.displayName) ? game.levelName : game.displayName;
                m_GameTitle.GameTitleString = titleText.NapLocalized();
                m_GameTitle.GameTitleBackgroundColor = game.UIColor;

                MinigameLoadingDefinitionsManager definitions = MinigameLoadingDefinitionsManager.Instance;
                MinigameLoadingDefinition definition = definitions != null ? definitions.GetDefinition(game.levelName) : null;
                if (definition != null && definition.ServerGameIcon != null)
                {
                    m_GameTitle.BadgeSprite = definition.ServerGameIcon;
                }

                Transform title = m_GameTitle.transform;
                title.localScale = Vector3.zero;
                m_GameTitle.gameObject.SetActive(true);
                D.UILog("UIServerGeneric: intro banner " + titleText);

                Sequence banner = DOTween.Sequence()
                    .Append(title.DOScale(1f, m_IntroBannerShowDuration).SetEase(FranticsCustomEases.OutBouncy025()))
                    .AppendInterval(m_IntroBannerStayTime)
                    .Append(title.DOScale(0f, m_IntroBannerHideDuration));
                yield return banner.WaitForCompletion();

                m_GameTitle.gameObject.SetActive(false);
            }

            if (SceneContext != null && SceneContext.Config.IsTutorial)
            {
                StartCoroutine(AnimateShowPracticeSign());
            }
        }

        /// <summary>
        /// Before each round: the round tip, the round number, the time left and the countdown,
        /// as the settings ask.
        /// </summary>
        public IEnumerator EnterIntroRound()
        {
            GameStateBase gameState = SceneContext.GameState;
            D.UILog("UIServerGeneric: intro to round " + gameState.CurrentRound);

            if (m_RoundTip != null && m_MessageWidget != null)
            {
                m_MessageWidget.ShowHint(m_RoundTip);
            }

            if (m_Setting.RoundIntroShowAvatar)
            {
                foreach (PlayerAvatarWidget widget in m_AvatarWidgets)
                {
                    widget.ShowName = true;
                }
            }

            if (m_Setting.RoundIntroShowRoundNumber && m_RoundCount != null)
            {
                EGameMode mode = SceneContext.Config.Mode;
                GameRules.WinningCondition condition = SceneContext.GameRules.GetWinningCondition(mode);
                string roundText = UIServerHelper.GetRoundText(condition, gameState.IsLastRound, SceneContext.GameRules.IsFixedRoundsCount(mode), gameState.CurrentRound, gameState.GameTimeLeft);
                if (!string.IsNullOrEmpty(roundText))
                {
                    m_RoundCount.ShowRoundCount(roundText, SceneContext.MiniGame.UIColor);
                    yield return new WaitForSeconds(m_RoundCountDuration);
                }
            }

            if (m_Setting.RoundIntroShowAvatar)
            {
                yield return new WaitForSeconds(m_Setting.RoundIntroAvatarDuration);

                AvatarWidgetSetup setup = WidgetSetup;
                foreach (PlayerAvatarWidget widget in m_AvatarWidgets)
                {
                    widget.ShowName = setup.ShowName;
                }
            }

            if (m_Setting.RoundIntroShowTimeRemaining && !m_SkipShowRemainingTimeOnRoundIntro && gameState.UsingGameTime && m_GameTimer != null && m_GameTimer.IsShowing)
            {
                ShowRemainingTimeText(true);
                yield return new WaitForSeconds(m_Setting.RoundIntroWidgetStayTime);
                ShowRemainingTimeText(false);
            }

            if (m_Setting.RoundIntroShowCountdown && m_Countdown != null)
            {
                bool finished = false;
                m_Countdown.ShowCountdownWithSeconds(m_Setting.RoundIntroCountdownSeconds, m_Setting.RoundIntroCountdownStyle, string.Empty, true, () => finished = true);
                // A countdown stopped by someone else ends the wait too.
                yield return new WaitUntil(() => finished || !m_Countdown.gameObject.activeSelf);
            }

            if (m_RoundTip != null && m_MessageWidget != null)
            {
                m_MessageWidget.HideHint();
            }
        }

        /// <summary>
        /// The round begins: the score screen starts counting this round's points.
        /// </summary>
        public IEnumerator EnterRound()
        {
            if (m_RoundScoreScreen != null && SceneContext.PlayerManager != null)
            {
                m_RoundScoreScreen.OnRoundStart(SceneContext.PlayerManager.Players);
            }

            // A game without the score table during its rounds puts the widgets away until the
            // round is over.
            if (!m_Setting.ScoreTableDuringRound && m_WidgetMode == AvatarWidgetMode.SCORE_TABLE)
            {
                AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);
            }

            yield return new WaitForSeconds(m_RoundStartDuration);
        }

        /// <summary>
        /// The round is over: countdowns and timeouts stop, and the widgets go back to the score
        /// table, where the round results take them from. Runs on this object, so a caller that
        /// does not wait for it still gets it done.
        /// </summary>
        public Coroutine ExitRound()
        {
            return StartCoroutine(ExitRoundRoutine());
        }

        private IEnumerator ExitRoundRoutine()
        {
            D.UILog("UIServerGeneric: exit round");
            CancelActionTimeout();
            if (m_Countdown != null && m_Countdown.gameObject.activeSelf)
            {
                m_Countdown.StopCountdown();
            }

            if (m_WidgetMode != AvatarWidgetMode.SCORE_TABLE)
            {
                yield return AnimateChangeWidgetsMode(AvatarWidgetMode.SCORE_TABLE).WaitForCompletion();
            }

            yield return new WaitForSeconds(m_ExitRoundDuration);
        }

        /// <summary>
        /// The time's up announcement, shown for a moment.
        /// </summary>
        public Coroutine ShowTimesUp()
        {
            return StartCoroutine(ShowTimesUpRoutine());
        }

        private IEnumerator ShowTimesUpRoutine()
        {
            D.UILog("UIServerGeneric: time's up");
            if (m_Announcer == null)
            {
                yield break;
            }

            yield return m_Announcer.ShowAnnouncer(m_TimesUpText.NapLocalized()).WaitForCompletion();
            yield return new WaitForSeconds(m_TimesUpStayTime);
            yield return m_Announcer.HideAnnouncer().WaitForCompletion();
        }

        /// <summary>
        /// The game timer in the middle of the screen, with its "time left" label.
        /// </summary>
        public void ShowRemainingTimeText(bool show)
        {
            if (m_RemainingTimeLabel != null)
            {
                m_RemainingTimeLabel.SetActive(show);
            }

            if (m_GameTimer == null)
            {
                return;
            }

            if (show)
            {
                m_GameTimer.MoveToCenter();
            }
            else
            {
                m_GameTimer.MoveBack();
            }
        }

        /// <summary>
        /// A hint shown in every round intro until it is cleared with null.
        /// </summary>
        public void SetupRoundTip(HintSetup tip)
        {
            m_RoundTip = tip;
        }

        #endregion // Game timer and round flow

        #region Results

        /// <summary>
        /// The round's score screen: the widgets move to the middle, the points count up, and
        /// (unless it was the last round) the widgets go back to the score table.
        /// </summary>
        public IEnumerator ShowRoundResults(bool isLastRound)
        {
            D.UILog("UIServerGeneric: round results, last round: " + isLastRound);

            if (m_RoundScoreScreen == null || m_AvatarWidgets.Count == 0)
            {
                yield return new WaitForSeconds(m_RoundResultsStayTime);
                yield break;
            }

            if (m_WidgetModeSequence != null)
            {
                m_WidgetModeSequence.Kill(true);
            }

            // The rules are taken here, not in Awake: the level's config is known by the time a
            // round ends.
            m_RoundScoreScreen.GameRules = SceneContext.GameRules;
            m_RoundScoreScreen.UICamera = UICamera;

            bool isTimedGame = SceneContext.GameRules.GetWinningCondition(SceneContext.Config.Mode).IsTimeLimitGame;
            foreach (PlayerAvatarWidget widget in m_AvatarWidgets)
            {
                widget.ShouldUpdateScoreVisual = false;
            }

            yield return StartCoroutine(m_RoundScoreScreen.AnimatePlayerEnd(isTimedGame));
            yield return new WaitForSeconds(m_RoundResultsStayTime);

            if (!isLastRound)
            {
                yield return StartCoroutine(m_RoundScoreScreen.Hide());
                m_WidgetMode = AvatarWidgetMode.SCORE_TABLE;
            }

            foreach (PlayerAvatarWidget widget in m_AvatarWidgets)
            {
                widget.ShouldUpdateScoreVisual = true;
            }
        }

        /// <summary>
        /// The level's result: the widgets line up, the result screen (when the scene has one)
        /// shows the players, and the winners are announced.
        /// </summary>
        public IEnumerator ShowGameResults()
        {
            List<PlayerData> players = m_AvatarWidgets.Where(w => w != null && w.Player != null).Select(w => w.Player).ToList();
            List<PlayerData> winners = players.Where(p => p.CrownsInLastLevel > 0).ToList();
            D.UILog("UIServerGeneric: game results, winners: " + string.Join(", ", winners.Select(p => p.PlayerName).ToArray()));

            if (m_RoundScoreScreen != null && m_AvatarWidgets.Count > 0)
            {
                yield return StartCoroutine(m_RoundScoreScreen.PrepareForScoreScreen());
            }

            ServerResultScreen resultScreen = SceneContext.ServerResults;
            if (resultScreen != null)
            {
                yield return StartCoroutine(resultScreen.ShowResults(players));
            }

            if (m_Announcer != null)
            {
                yield return m_Announcer.ShowAnnouncer(UIServerHelper.GetWinnersString(winners), winners.Count > 0 ? UIAnnouncer.EMedal.Gold : UIAnnouncer.EMedal.None).WaitForCompletion();
                yield return new WaitForSeconds(m_GameResultsStayTime);
                yield return m_Announcer.HideAnnouncer().WaitForCompletion();
            }
            else
            {
                yield return new WaitForSeconds(m_GameResultsStayTime);
            }
        }

        #endregion // Results

        #region Practice sign

        public IEnumerator AnimateShowPracticeSign()
        {
            if (m_PracticeSign == null)
            {
                yield break;
            }

            m_PracticeSign.transform.localScale = Vector3.zero;
            m_PracticeSign.gameObject.SetActive(true);
            m_PracticeSign.ShowSign(1f, m_PracticeSignShowDuration);
            yield return new WaitForSeconds(m_PracticeSignShowDuration + m_PracticeSignStayTime);

            if (m_PracticeSign.gameObject.activeSelf)
            {
                m_PracticeSign.TransitionToCorner(m_PracticeSignToCornerDuration);
                yield return new WaitForSeconds(m_PracticeSignToCornerDuration);
            }
        }

        public void HidePracticeSign()
        {
            if (m_PracticeSign == null || !m_PracticeSign.gameObject.activeSelf)
            {
                return;
            }

            GameObject sign = m_PracticeSign.gameObject;
            m_PracticeSign.transform.DOScale(0f, m_PracticeSignHideDuration).OnComplete(() => sign.SetActive(false));
        }

        #endregion // Practice sign

        #region Countdown and timeouts

        public CountdownUI GetCountdown()
        {
            return m_Countdown;
        }

        /// <summary>
        /// A clock counts down the timeout; when it runs out the action is done. Another call
        /// replaces a running timeout.
        /// </summary>
        public void StartActionTimeout(Action onTimeout, string title = null)
        {
            CancelActionTimeout();
            m_ActionTimeoutRoutine = StartCoroutine(ActionTimeoutRoutine(onTimeout, title ?? m_ActionTimeoutText.NapLocalized()));
        }

        public void CancelActionTimeout()
        {
            if (m_ActionTimeoutRoutine != null)
            {
                StopCoroutine(m_ActionTimeoutRoutine);
                m_ActionTimeoutRoutine = null;
            }

            if (m_ActionTimeoutCountdown != null && m_ActionTimeoutCountdown.gameObject.activeSelf)
            {
                m_ActionTimeoutCountdown.StopCountdown();
            }
        }

        private IEnumerator ActionTimeoutRoutine(Action onTimeout, string title)
        {
            if (m_ActionTimeoutCountdown != null)
            {
                m_ActionTimeoutCountdown.ShowCountdownWithSeconds(m_ActionTimeoutDuration, CountdownUI.CountdownStyle.CLOCK, title, false);
            }

            yield return new WaitForSeconds(m_ActionTimeoutDuration);

            m_ActionTimeoutRoutine = null;
            if (m_ActionTimeoutCountdown != null && m_ActionTimeoutCountdown.gameObject.activeSelf)
            {
                m_ActionTimeoutCountdown.StopCountdown();
            }

            D.UILog("UIServerGeneric: action timeout ran out");
            if (onTimeout != null)
            {
                onTimeout();
            }
        }

        #endregion // Countdown and timeouts

        #region Tutorial animations

        public void DisplayTutorialAnimation(string key)
        {
            DisplayTutorialAnimation(m_Setting.GetTutorialAnimation(key));
        }

        public void DisplayTutorialAnimation(TutorialAnimationSetup setup)
        {
            PlayTutorialAnimation(setup, false, null);
        }

        public IEnumerator DisplayTutorialAnimationAndWait(string key, bool allowPause = false)
        {
            yield return DisplayTutorialAnimationAndWait(m_Setting.GetTutorialAnimation(key), allowPause);
        }

        /// <summary>
        /// Plays the animation once through (at most the longest wait, in real time: the tutorials
        /// play theirs in slow motion), then hides it.
        /// </summary>
        public IEnumerator DisplayTutorialAnimationAndWait(TutorialAnimationSetup setup, bool allowPause = false)
        {
            bool playedOnce = false;
            if (!PlayTutorialAnimation(setup, allowPause, () => playedOnce = true))
            {
                yield break;
            }

            float waited = 0f;
            while (!playedOnce && waited < m_TutorialAnimationMaxWait)
            {
                waited += Time.unscaledDeltaTime;
                yield return null;
            }

            HideAnyTutorialAnimation(false);
        }

        public void HideAnyTutorialAnimation(bool destroyImmediately)
        {
            if (m_TutorialAnimation != null)
            {
                m_TutorialAnimation.HideAnimation(destroyImmediately);
            }
        }

        private bool PlayTutorialAnimation(TutorialAnimationSetup setup, bool allowPause, Action whenPlayedOnce)
        {
            if (setup == null || setup.AnimationItemPrefab == null || m_TutorialAnimation == null || m_MessageWidget == null)
            {
                D.CoreWarning("UIServerGeneric: tutorial animation " + (setup != null ? setup.Identifier : "null") + " cannot be shown");
                return false;
            }

            D.UILog("UIServerGeneric: tutorial animation " + setup.Identifier);
            m_TutorialAnimation.PlayAnimation(setup, m_MessageWidget, allowPause, true, whenPlayedOnce);
            return true;
        }

        #endregion // Tutorial animations

        #region Images and fades

        /// <summary>
        /// An image over the target that grows from min to max scale along the curve.
        /// </summary>
        public UIServerImageScaleAnimation CreateScalingImageOnPlayer(Transform target, Sprite image, Vector3 offset, float minScale, float maxScale, float duration, AnimationCurve scaleCurve, bool deactivateWhenComplete = true)
        {
            UIServerImageScaleAnimation scaling = Instantiate(m_ScalingImagePrefab, Canvas != null ? Canvas.transform : cachedTransform, false);
            scaling.gameObject.SetActive(false);
            scaling.Initialise(target, image, offset, minScale, maxScale, duration, scaleCurve, deactivateWhenComplete);
            return scaling;
        }

        /// <summary>
        /// The screen comes back from black.
        /// </summary>
        public Tween FadeIn(float duration)
        {
            return Fade(0f, duration);
        }

        /// <summary>
        /// The screen goes to black.
        /// </summary>
        public Tween FadeOut(float duration)
        {
            return Fade(1f, duration);
        }

        private Tween Fade(float alpha, float duration)
        {
            if (m_FadeSequence != null)
            {
                m_FadeSequence.Kill();
            }

            m_FadeSequence = DOTween.Sequence();
            if (m_FadePanel != null)
            {
                m_FadePanel.blocksRaycasts = alpha > 0f;
                m_FadeSequence.Append(m_FadePanel.DOFade(alpha, duration));
            }
            else
            {
                m_FadeSequence.AppendInterval(duration);
            }

            return m_FadeSequence;
        }

        #endregion // Images and fades

        #region Helpers

        /// <summary>
        /// An active (or hidden) copy of a template under the canvas; null without a template.
        /// </summary>
        private T CreateWidget<T>(T prefab, bool active) where T : Component
        {
            if (prefab == null)
            {
                return null;
            }

            Transform parent = Canvas != null ? Canvas.transform : cachedTransform;
            T widget = Instantiate(prefab, parent, false);
            widget.name = prefab.name;
            widget.gameObject.SetActive(active);
            return widget;
        }

        private RectTransform CreatePanel(string panelName)
        {
            GameObject panel = new GameObject(panelName, typeof(RectTransform));
            RectTransform rectTransform = panel.GetComponent<RectTransform>();
            rectTransform.SetParent(Canvas != null ? Canvas.transform : cachedTransform, false);
            return rectTransform;
        }

        #endregion // Helpers
    }
}
