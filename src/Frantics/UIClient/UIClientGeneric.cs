/*
 * Drives the phone-side UI of a minigame as a finite state machine. Start builds every generic
 * widget from its prefab, hidden, under fixed parent transforms. It then registers one FSM state
 * per UIClientStates value, each with enter and exit handlers that show or hide the matching
 * widget, and finally enters LOOK_AT_TV. Server updates arrive through SetClientState, which
 * stores the BaseClientState, forwards it to the optional game-specific UI and switches state. It
 * then re-syncs widget visibility, gyro input, timers, the ready panel and the coin and crown
 * counters from that state. Ready presses, skip presses and finished timers become reliable server
 * messages, while KNEvents carries pause, settings and timer notices locally.
 */
using Frantics.Boosts;
using Frantics.Common;
using Frantics.Core;
using Frantics.Final;
using Frantics.UI;
using Frantics.Wrapper;
using GalvoNor;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Frantics.UIClient
{
	/// <summary>
	/// UIClientGeneric is a state machine that controls the elements on the client's device.
	/// When a level starts it shows a Look At TV overlay. At any time a client state can be
	/// sent to the client, changing the UI state to represent the current server state.
	/// </summary>
	public class UIClientGeneric : FiniteStateMachine, IClientSceneContextInjector
	{
		/// <summary>
		/// Set by this.Inject in Awake. Start and nearly every handler read GameRules, MiniGame,
		/// LevelName or LevelNetworking from it, so it must be set before Start runs.
		/// </summary>
		public Core.ClientSceneContext ClientSceneContext { get; set; }		

		[SerializeField][Header("Specific UI")]
		private UIClientSettings m_Setting;

		/// <summary>
		/// Created in Start from m_Setting.SpecificUIPrefab, so it stays null when no prefab is
		/// set. ChangeState mirrors each state into it when present, and the dead and player-choice
		/// handlers call it to get player lists.
		/// </summary>
		private UIClientGameSpecific m_SpecificClientUI;
		[SerializeField]
		private RectTransform m_SpecificClientUIContainer;

		[SerializeField][Header("Texts")]
		private TMPro.TMP_Text m_GameTitleText;
		[SerializeField]
		private TMPro.TMP_Text m_MessageText;

		[Header("Overlays")]
		[SerializeField]
		private RectTransform m_LookAtTVScreenOverlay;
		[SerializeField]
		private RectTransform m_WaitForOtherPlayersOverlay;
		[SerializeField]
		private RectTransform m_PauseOverlay;

		/// <summary>
		/// Changed only by SetPauseOverlayVisiable. Together with m_IsServerInBackground it
		/// silences GetPlayersAttention unless that call ignores the pause state.
		/// </summary>
		private bool m_Paused = false;
		private bool m_IsServerInBackground = false;

		[SerializeField][Header("Reconnection")]
		private GameObject m_ReconnectMainObject;
		[SerializeField]
		private GameObject m_ReconnectPage1Object;
		[SerializeField]
		private GameObject m_ReconnectPage2Object;

		[SerializeField][Header("Generic Panels")]
		private GameObject m_ReadyPanel;
		[SerializeField]
		private GameObject m_SettingButtonPanel;
		[SerializeField]
		private GameObject m_PlayerDataPanel;
		[SerializeField]
		private UnityEngine.UI.Image m_AnimalImage;
		[SerializeField]
		private CurrencyCountPanel m_CoinsCountPanel;
		[SerializeField]
		private CurrencyCountPanel m_CrownsCountPanel;

		[SerializeField][Header("How To Play")]
		private RectTransform m_HowToPlayPrefabHolder;
		[SerializeField]
		private RectTransform m_HowToPlayButton;

		/// <summary>
		/// Parent for most generic widgets built in Start. Each ...Prefab field below pairs with
		/// the instance field after it, and the public getters return null until Start has run.
		/// </summary>
		[SerializeField][Header("Generic Prefabs")]
		private RectTransform m_GenericPrefabHolder;
		[SerializeField]
		private PressButton m_ActionButtonPrefab;
		private PressButton m_ActionButtonWidget;
		[SerializeField]
		private SkipButton m_SkipButtonPrefab;
		private SkipButton m_SkipButtonWidget;
		[SerializeField]
		private CalibrateUI m_CalibrateUIPrefab;
		private CalibrateUI m_CalibrateUIWidget;
		[SerializeField]
		private CalibrateUI m_CalibrateUI2DPrefab;
		private CalibrateUI m_CalibrateUI2DWidget;
		[SerializeField]
		private ClientSwipeLauncher m_ActionLauncherPrefab;
		private ClientSwipeLauncher m_ActionLauncherWidget;
		[SerializeField]
		private GenericSwipeInput m_ActionSwipePrefab;
		private GenericSwipeInput m_ActionSwipeWidget;
		[SerializeField]
		private PlayerChoiceUI m_PlayerChoicePrefab;
		private PlayerChoiceUI m_PlayerChoice;
		[SerializeField]
		private GenericTimerPanelUI m_GenericTimerPanelPrefab;
		private GenericTimerPanelUI m_GenericTimerPanelWidget;
		[SerializeField]
		private SabotageTimerPanelUI m_SabotageTimerPanelPrefab;
		private SabotageTimerPanelUI m_SabotageTimerPanel;
		[SerializeField]
		private HowToPlayPanelUI m_HowToPlayPanelPrefab;
		private HowToPlayPanelUI m_HowToPlayPanel;
		[SerializeField]
		private ClientSettingsPanel m_SettingsPanelPrefab;
		private ClientSettingsPanel m_SettingsPanel;
		[SerializeField]
		private ClientMessageBarUI m_MessageBarPrefab;
		private ClientMessageBarUI m_MessageBar;
		[SerializeField]
		private WalkDialogue m_DialoguePrefab;
		private WalkDialogue m_DialogueView;
		[SerializeField]
		private UIClientWiFiDisconnection m_WiFiDisconnectionPanelPrefab;
		private UIClientWiFiDisconnection m_WiFiDisconnectionPanel;
		[SerializeField]
		private Button m_ReadyButtonPrefab;
		private Button m_ReadyButton;

		[Header("Gyro indicators")]
		[SerializeField]
		private ClientUIGyroArrow m_Gyro2DIndicatorPrefab;
		private ClientUIGyroArrow m_Gyro2DIndicator;
		[SerializeField]
		private ClientUIGyroArrow m_Gyro3DIndicatorPrefab;
		private ClientUIGyroArrow m_Gyro3DIndicator;
			
		/// <summary>
		/// Added in Awake and left disabled. SetClientState enables it only while IsGyroEnabled
		/// holds, and OnActionButtonUpdate reads its LastZValue.
		/// </summary>
		private GenericGyro m_GenericGyro = null;

		[SerializeField][Header("UICamera")]
		private Camera m_UICamera;
		[SerializeField]
		private Transform m_SafeArea;

		/// <summary>
		/// Found in Start with GetComponentInChildren, so Canvas is null before Start.
		/// </summary>
		private Canvas m_Canvas;

		public UIClientGameSpecific SpecificClientUI { get { return m_SpecificClientUI; } }

		public bool IsPaused { get { return m_Paused; } }
		public bool IsServerInBackground { get { return m_IsServerInBackground; } }

		/// <summary>
		/// -1 means no sabotage has been picked yet. NextSabotageItem advances it, and the intro
		/// state puts it back to -1 when ResetToFirstItemOnRoundEnd is set, so the next sequential
		/// step yields 0.
		/// </summary>
		private int m_CurrentSabotageIdx = -1;

		public PressButton ActionButtonWidget { get { return m_ActionButtonWidget; } }
		public SkipButton SkipButtonWidget { get { return m_SkipButtonWidget; } }
		public CalibrateUI CalibrateUIWidget { get { return m_CalibrateUIWidget; } }
		public CalibrateUI CalibrateUI2DWidget { get { return m_CalibrateUI2DWidget; } }
		public ClientSwipeLauncher ActionLauncherWidget { get { return m_ActionLauncherWidget; } }
		public GenericSwipeInput ActionSwipeWidget { get { return m_ActionSwipeWidget; } }
		public PlayerChoiceUI PlayerChoice { get { return m_PlayerChoice; } }
		public GenericTimerPanelUI GenericTimerPanelWidget { get { return m_GenericTimerPanelWidget; } }
		public SabotageTimerPanelUI SabotageTimerPanel { get { return m_SabotageTimerPanel; } }
		public HowToPlayPanelUI HowToPlayPanel { get { return m_HowToPlayPanel; } }
		public ClientSettingsPanel SettingsPanel { get { return m_SettingsPanel; } }
		public WalkDialogue DialogueView { get { return m_DialogueView; } }
		
		public UIClientWiFiDisconnection WiFiDisconnectionPanel {  get { return m_WiFiDisconnectionPanel; } }
		public Camera UICamera { get { return m_UICamera; } }
		public Canvas Canvas { get { return m_Canvas; } }

		/// <summary>
		/// Handles returned by CreateState in Start. SetClientState compares CurrentState with
		/// m_GenericTimerState; other transitions go through UIClientStates values.
		/// </summary>
		private FSMState m_EmptyState;
		private FSMState m_IntroState;
		private FSMState m_WinGameState;
		private FSMState m_LoseGameState;
		private FSMState m_SkipButtonState;
		private FSMState m_CalibrateState;
		private FSMState m_ActionButtonState;		
		private FSMState m_ActionLauncherState;
		private FSMState m_ActionSwipeState;
		private FSMState m_DeadState;
		private FSMState m_PlayerChoiceState;
		private FSMState m_SabotageTimerState;
		private FSMState m_NotEnoughCoinsState;
		private FSMState m_GenericTimerState;
		private System.Enum m_PreviousUIState;

		/// <summary>
		/// Last state received from the server. It is null until the first SetClientState, which
		/// uses that to detect its first call. Handlers that read it assume a state has already
		/// arrived.
		/// </summary>
		private BaseClientState m_ClientState;
		private FSMState m_WinRoundState;
		private FSMState m_LoseRoundState;
		private FSMState m_WaitForOtherPlayersState;
		private FSMState m_LookAtTvState;
		private FSMState m_DisableGameState;

		/// <summary>
		/// Raised by ShowSettingsMenu. This includes a Displayed = false event on every
		/// SetConnectionOverlayVisible call, whether shown or hidden.
		/// </summary>
		public class SettingVisibilityChanged : KNBaseEvent
		{
			public bool Displayed;
		}

		/// <summary>
		/// Raised locally when the generic timer panel reports completion, just before the matching
		/// server message is sent.
		/// </summary>
		public class ClientGenericTimerComplete : KNBaseEvent
		{
		}
		public class ClientSabotageTimerComplete : KNBaseEvent
		{
		}
		/// <summary>
		/// Raised by SetPauseOverlayVisiable only when the pause flag actually changes value.
		/// </summary>
		public class ClientPauseEvent : KNBaseEvent
		{
			public bool Paused;
		}
		/// <summary>
		/// Chooses the vertical anchored position in SetHowToPlayButtonPosition. AUCTIONS and
		/// ASSEMBLY map to the same height.
		/// </summary>
		public enum HowToPlayButtonPositions
		{
			DEFAULT,
			AUCTIONS,
			CHAIRS,
			ASSEMBLY
		}

		/// <summary>
		/// Maps m_CurrentSabotageIdx into the game's AvailableSabotages. With 3 sabotages, index 2
		/// returns the third entry, while 3, or -1 before any NextSabotageItem call, logs an error
		/// and returns BoostType.Undefined.
		/// </summary>
		public Boosts.BoostType CurrentSabotageType
		{
			get
			{
				if(m_CurrentSabotageIdx < 0 || m_CurrentSabotageIdx >= ClientSceneContext.GameRules.Sabotage.AvailableSabotages.Count)
				{
					D.CoreError("Trying to get sabotage with idx " + m_CurrentSabotageIdx + ", but game: " + ClientSceneContext.LevelName + " only has " + ClientSceneContext.GameRules.Sabotage.AvailableSabotages.Count + " sabotages! Returning BoostType.Undefined");
					return Boosts.BoostType.Undefined;
				}
				return ClientSceneContext.GameRules.Sabotage.AvailableSabotages[m_CurrentSabotageIdx];
			}
		}

		/// <summary>
		/// Returns the 2D indicator only for GYRO2D and the 3D one for any other controls mode.
		/// SetClientState touches only the chosen one, so the other stays inactive as Start left
		/// it.
		/// </summary>
		private ClientUIGyroArrow GyroIndicator
		{
			get
			{
				return (ClientSceneContext.GameRules.GameControlsMode == Core.EGameControlsMode.GYRO2D) ? m_Gyro2DIndicator : m_Gyro3DIndicator;
			}
		}

		/// <summary>
		/// Counts from the previous SetClientState call. They form the baseline that the currency
		/// panels receive as a difference.
		/// </summary>
		private int m_LastCoinsCount;
		private int m_LastCrownsCount;
		/// <summary>
		/// When true, entering the action button, launcher or swipe state plays the notification
		/// sound and vibrates, subject to the pause checks in GetPlayersAttention.
		/// </summary>
		public bool GetUsersAttentionWhenControlsAreEnabled;
		/// <summary>
		/// Tracks whether the continuous gyro vibration pattern is running, so OnActionButtonUpdate
		/// starts or cancels it once per threshold crossing. It is reset on leaving ACTION_BUTTON
		/// and in OnDisable.
		/// </summary>
		private bool m_IsGyroVibrationFeedbackOn = false;
		private bool m_ForceShowGyroIndicator;

		/// <summary>
		/// Needs a received client state with GyroInputEnabled and a minigame that uses the gyro,
		/// so it is false before the first SetClientState.
		/// </summary>
		public bool IsGyroEnabled {  get { return (m_ClientState != null) && m_ClientState.GyroInputEnabled && ClientSceneContext.MiniGame.UseGyro; } }

		public bool ForceShowGyroIndicator
		{
			get { return m_ForceShowGyroIndicator; }
			set { m_ForceShowGyroIndicator = value; }
		}

		/// <summary>
		/// False when the reconnect object is not assigned; otherwise it reports whether the
		/// overlay root is active itself.
		/// </summary>
		public bool HasReconectOverlay { get { return (m_ReconnectMainObject != null) ? m_ReconnectMainObject.activeSelf : false; } }

		/// <summary>
		/// The gyro indicator is shown in ACTION_BUTTON or MOVEMENT, or whenever
		/// ForceShowGyroIndicator is set, but never for a minigame without gyro.
		/// </summary>
		private bool CanShowGyroIndicator
		{
			get
			{
				return ClientSceneContext.MiniGame.UseGyro && 
					(CurrentState == UIClientStates.ACTION_BUTTON || 
					CurrentState == UIClientStates.MOVEMENT || 
					ForceShowGyroIndicator);
			} 
		}

		public UIClientSettings Setting { get { return m_Setting; } }

		/// <summary>
		/// Injection comes first because later code reads ClientSceneContext. A missing settings
		/// asset deactivates the object, which keeps Start from running. Vibration and player-data
		/// listeners are registered here, before any state exists.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);

			if (m_Setting == null)
			{
				D.CoreError("Missing settings for CLIENT UI!");
				gameObject.SetActive(false);
			}

			KNEvents.Instance.AddListener<VibrateMessageEvent>(OnVibrateMessage);
			KNEvents.Instance.AddListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);

			m_GenericGyro = gameObject.AddComponent<GenericGyro>();
			m_GenericGyro.enabled = false;
		}

		protected override void Start()
		{
			base.Start();

			m_Canvas = GetComponentInChildren<Canvas>();

			// The player data panel stays hidden until a client state with PlayerDataPanelEnabled
			// arrives.
			if (m_PlayerDataPanel != null)
			{
				m_PlayerDataPanel.gameObject.SetActive(false);
			}

			// The ready button sits 400 units up inside the ready panel. Every
			// PlayerColoredGraphic under it, including inactive ones, that has an Image gets the
			// AvatarDistributor default UI colour.
			m_ReadyButton = Instantiate(m_ReadyButtonPrefab, m_ReadyPanel.transform, false);
			m_ReadyButton.transform.localPosition = new Vector2(0, 400);


			foreach(var p in m_ReadyButton.GetComponentsInChildren<PlayerColoredGraphic>(true))
			{
				var img = p.GetComponent<Image>();
				if(img)
				{
					img.color = AvatarDistributor.Instance.DefaultColors.UIColor;
				}
			}

			// Setting offsetMin to y 700 lifts the dialogue view's lower edge 700 units above its
			// anchors inside the ready panel.
			m_DialogueView = Instantiate(m_DialoguePrefab, m_ReadyPanel.transform, false);
			m_DialogueView.GetComponent<RectTransform>().offsetMin = new Vector2(0, 700);

			var btnText = m_ReadyButton.GetComponentInChildren<TMPro.TMP_Text>();
			btnText.SetNapText("GEN_C_Ready".NapLocalized());
			m_ReadyButton.onClick.AddListener(OnPlayerPressReady);
			m_ReadyButton.GetComponent<ButtonNotificationController>().SetNotificationState(false, true, 500, true, false, true);
			m_ReadyButton.gameObject.SetActive(true);

			// Both gyro indicators are created hidden, the 2D one at y 200 and the 3D one at y
			// 430. SetClientState later shows whichever GyroIndicator selects.
			m_Gyro2DIndicator = Instantiate(m_Gyro2DIndicatorPrefab, m_GenericPrefabHolder, false);
			m_Gyro2DIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 200);
			m_Gyro2DIndicator.gameObject.SetActive(false);

			m_Gyro3DIndicator = Instantiate(m_Gyro3DIndicatorPrefab, m_GenericPrefabHolder, false);
			m_Gyro3DIndicator.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 430);
			m_Gyro3DIndicator.gameObject.SetActive(false);



			// The action button takes its press vibration length and, when one is set, its 2D
			// sprite from the settings asset.
			m_ActionButtonWidget = Instantiate(m_ActionButtonPrefab, m_GenericPrefabHolder, false);
			m_ActionButtonWidget.gameObject.SetActive(false);
			m_ActionButtonWidget.PressVibrationDuration = m_Setting.OnPressVibrationDuration;

			if (m_ActionButtonWidget != null && m_Setting.ButtonSprite2D != null)
			{
				m_ActionButtonWidget.SetTextureForButton(m_Setting.ButtonSprite2D);
			}

			m_SkipButtonWidget = Instantiate(m_SkipButtonPrefab, m_GenericPrefabHolder, false);
			m_SkipButtonWidget.gameObject.SetActive(false);

			m_CalibrateUIWidget = Instantiate(m_CalibrateUIPrefab, m_GenericPrefabHolder, false);
			m_CalibrateUIWidget.SetCalibrationWidgetVibrateOnServerPaused(false);
			m_CalibrateUIWidget.gameObject.SetActive(false);

			m_CalibrateUI2DWidget = Instantiate(m_CalibrateUI2DPrefab, m_GenericPrefabHolder, false);
			m_CalibrateUI2DWidget.SetCalibrationWidgetVibrateOnServerPaused(false);
			m_CalibrateUI2DWidget.gameObject.SetActive(false);
			
			// The launcher's position, minimum swipe magnitude and sprite all come from the
			// settings asset.
			m_ActionLauncherWidget = Instantiate(m_ActionLauncherPrefab, m_GenericPrefabHolder, false);
			m_ActionLauncherWidget.gameObject.SetActive(false);
			m_ActionLauncherWidget.LauncherPosition = m_Setting.LauncherPosition;
			m_ActionLauncherWidget.LauncherMinimumMagnitude = m_Setting.LauncherMinimumMagnitude;
			if (m_ActionLauncherWidget != null)
			{
				m_ActionLauncherWidget.SetTexture(m_Setting.LauncherSprite2D);
			}

			m_ActionSwipeWidget = Instantiate(m_ActionSwipePrefab, m_GenericPrefabHolder, false);
			m_ActionSwipeWidget.gameObject.SetActive(false);

			m_PlayerChoice = Instantiate(m_PlayerChoicePrefab, m_GenericPrefabHolder, false);
			// The player choice panel shows an accept button only when the game rules disable
			// sabotages.
			m_PlayerChoice.SetUsesAcceptButton(!ClientSceneContext.GameRules.SabotagesEnabled, m_Setting.PlayerChoicePanelAcceptButtonText.NapLocalized());
			m_PlayerChoice.gameObject.SetActive(false);

			m_GenericTimerPanelWidget = Instantiate(m_GenericTimerPanelPrefab, m_GenericPrefabHolder, false);
			m_GenericTimerPanelWidget.gameObject.SetActive(false);

			m_SabotageTimerPanel = Instantiate(m_SabotageTimerPanelPrefab, m_GenericPrefabHolder, false);
			m_SabotageTimerPanel.gameObject.SetActive(false);

			// The how-to-play holder stays hidden until SetClientState calls
			// InitializeHowToPlayPanel.
			HideHowToPlayPanel();

			// Closing the settings panel goes through ShowSettingsMenu(false), so the visibility
			// event and the settings button panel stay in step with it.
			m_SettingsPanel = Instantiate(m_SettingsPanelPrefab, m_SafeArea.transform, false);
			m_SettingsPanel.gameObject.SetActive(false);
			m_SettingsPanel.OnClosedClicked += () => { ShowSettingsMenu(false); };

			m_SettingButtonPanel.gameObject.SetActive(true);

			m_MessageBar = Instantiate(m_MessageBarPrefab, m_SafeArea.transform, false);
			// The message bar takes the ready panel's current sibling index, which places it at
			// that slot in its parent's child order.
			m_MessageBar.transform.SetSiblingIndex(m_ReadyPanel.transform.GetSiblingIndex());

			m_WiFiDisconnectionPanel = Instantiate(m_WiFiDisconnectionPanelPrefab, m_SafeArea.transform, false);
			m_WiFiDisconnectionPanel.gameObject.SetActive(false);

			// The game-specific UI is built only when the settings name a prefab, and it gets a
			// back-reference to this generic UI.
			if (m_Setting.SpecificUIPrefab != null)
			{
				m_SpecificClientUI = Instantiate(m_Setting.SpecificUIPrefab, m_SpecificClientUIContainer, false);
				if (m_SpecificClientUI != null)
				{
					m_SpecificClientUI.GenericUI = this;
				}
			}

			// States are registered after every widget exists because their enter handlers use
			// those widgets. INTRO is a coroutine state. MOVEMENT has no handlers and matters only
			// to CanShowGyroIndicator.
			m_EmptyState = CreateState(UIClientStates.EMPTY);
			m_IntroState = CreateCoroutineState(UIClientStates.INTRO, onUpdate: null, onEnter: OnEnterIntroState, onExit: OnExitIntroState);
			m_LookAtTvState = CreateState(UIClientStates.LOOK_AT_TV, onUpdate: null, onEnter: OnLookAtTVEnter, onExit: OnLookAtTVExit);
			m_WaitForOtherPlayersState = CreateState(UIClientStates.WAIT_FOR_OTHER_PLAYERS, onUpdate: null, onEnter: OnEnterWaitForOtherPlayersState, onExit: OnExitWaitForOtherPlayersState);
			m_SkipButtonState = CreateState(UIClientStates.SKIP_BUTTON, onUpdate: OnSkipButtonUpdate, onEnter: OnEnterSkipButtonState, onExit: OnExitSkipButtonState);
			m_CalibrateState = CreateState(UIClientStates.CALIBRATE, onUpdate: OnUpdateCalibrateState, onEnter: OnEnterCalibrateState, onExit: OnExitCalibrateState);
			m_ActionButtonState = CreateState(UIClientStates.ACTION_BUTTON, onUpdate: OnActionButtonUpdate, onEnter: OnEnterActionButtonState, onExit: OnExitActionButtonState);
			m_ActionLauncherState = CreateState(UIClientStates.ACTION_LAUNCHER, onUpdate: null, onEnter: OnEnterActionLauncherState, onExit: OnExitActionLauncherState);
			m_ActionSwipeState = CreateState(UIClientStates.ACTION_SWIPE, onUpdate: null, onEnter: OnEnterActionSwipeState, onExit: OnExitActionSwipeState);
			CreateState(UIClientStates.MOVEMENT, onUpdate: null, onEnter: null, onExit: null);
			m_WinGameState = CreateState(UIClientStates.WIN_GAME, onUpdate: null, onEnter: OnEnterWinGameState, onExit: OnExitWinGameState);
			m_LoseGameState = CreateState(UIClientStates.LOSE_GAME, onUpdate: null, onEnter: OnEnterLoseGameState, onExit: OnExitLoseGameState);
			m_WinRoundState = CreateState(UIClientStates.WIN_ROUND, onUpdate: null, onEnter: OnEnterWinRoundState, onExit: OnExitWinRoundState);
			m_LoseRoundState = CreateState(UIClientStates.LOSE_ROUND, onUpdate: null, onEnter: OnEnterLoseRoundState, onExit: OnExitLoseRoundState);
			m_DeadState = CreateState(UIClientStates.DEAD, onUpdate: null, onEnter: OnEnterDeadState, onExit: OnExitDeadState);
			m_PlayerChoiceState = CreateState(UIClientStates.PLAYER_CHOICE, onUpdate: null, onEnter: OnEnterPlayerChoiceState, onExit: OnExitPlayerChoiceState);
			m_SabotageTimerState = CreateState(UIClientStates.SABOTAGE_TIMER, onUpdate: null, onEnter: OnEnterSabotageTimer, onExit: OnExitSabotageTimer);
			m_NotEnoughCoinsState = CreateState(UIClientStates.NOT_ENOUGH_COINS, onUpdate: null, onEnter: OnEnterNotEnoughCoins, onExit: OnExitNotEnoughCoins);
			m_GenericTimerState = CreateState(UIClientStates.GENERIC_TIMER, onUpdate: null, onEnter: OnEnterGenericTimer, onExit: OnExitGenericTimer);
			m_DisableGameState = CreateState(UIClientStates.DISABLE_GAME, onUpdate: null, onEnter: OnEnterDisableState, onExit: OnExitDisableState);

			// RECONNECT has an empty enter handler; its exit handler hides the connection overlay.
			CreateState(UIClientStates.RECONNECT, onUpdate: null, onEnter: OnEnterReconnectState, onExit: OnExitReconnectState);

			KNEvents.Instance.AddListener<SabotageTimerPanelUI.SabotageTimerComplete>(OnSabotageTimerComplete);
			KNEvents.Instance.AddListener<GenericTimerPanelUI.TimerComplete>(OnGenericTimerComplete);
			KNEvents.Instance.AddListener<OnSkipButtonPressedEvent>(OnSkipButtonPressed);

			KNEvents.Instance.AddListener<SceneLoader.OnGameActivated>(OnGameActivated);

			// Runs last so that the first LOOK_AT_TV entry finds every overlay and state already
			// created.
			OnStartLevel();
		}

		/// <summary>
		/// Stops any running vibration and clears the gyro feedback flag, so the pattern can
		/// restart cleanly after the object is re-enabled.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();

			m_IsGyroVibrationFeedbackOn = false;
			Vibration.Cancel();
		}

		/// <summary>
		/// Chooses the next sabotage index. In tutorials it is always 0. With Randomize it is a
		/// uniform pick from 0 to Count - 1, since the int Random.Range excludes its maximum.
		/// Otherwise it steps forward: with 3 items and index 2, the next step gives 0 when
		/// LoopItems is set and stays at 2 when it is not. It needs m_ClientState to be set.
		/// </summary>
		private void NextSabotageItem()
		{
			var sabotage = ClientSceneContext.GameRules.Sabotage;

			if (sabotage.AvailableSabotages == null)
			{
				D.CoreError("Sabotage order list is null");
				return;
			}

			if (m_ClientState.IsTutorial)
			{
				m_CurrentSabotageIdx = 0;
			}
			else if (sabotage.Randomize)
			{
				m_CurrentSabotageIdx = UnityEngine.Random.Range(0, sabotage.AvailableSabotages.Count);
			}
			else
			{
				m_CurrentSabotageIdx++;
				if (m_CurrentSabotageIdx >= sabotage.AvailableSabotages.Count)
				{
					m_CurrentSabotageIdx = sabotage.LoopItems ? 0 : sabotage.AvailableSabotages.Count - 1;
				}
			}

		}

		private void OnEnterDisableState(FSMState fromState)
		{
			
		}
		private void OnExitDisableState(FSMState toState)
		{
			
		}

		/// <summary>
		/// Optionally tints player-coloured elements and sets the localized title. It enters
		/// LOOK_AT_TV only when no state or EMPTY is current, so a server state that arrived first
		/// is not overridden.
		/// </summary>
		public void OnStartLevel()
		{
			if (Setting.UsePlayerColorOnStart)
			{
				TintPlayerColoredElements();
			}

			m_GameTitleText.SetNapText(EnabledGames.Instance.GetMinigame(ClientSceneContext.LevelId).displayName.NapLocalizedUpper());

			if (CurrentState == null || CurrentState == UIClientStates.EMPTY)
			{
				ChangeState(UIClientStates.LOOK_AT_TV);
			}
		}

		private void OnEnterReconnectState(FSMState fromState)
		{
		}

		private void OnExitReconnectState(FSMState toState)
		{
			D.NetLog("\n\nExiting RECONNECT state and entering " + toState.ToString());
			SetConnectionOverlayVisible(false);
		}

		/// <summary>
		/// Showing the overlay gets the player's attention even while paused, and opens the WiFi
		/// panel when the device reports no internet reachability.
		/// </summary>
		public void SetConnectionOverlayVisible(bool visible)
		{
			if (visible)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					m_WiFiDisconnectionPanel.ShowDisconnected();
				}

				GetPlayersAttention(true);
			}

			// The first show, while the root is inactive, opens page 1. Showing again while the
			// overlay is already up switches to page 2. Hiding turns both pages off.
			if (visible && !m_ReconnectMainObject.activeSelf)
			{
				m_ReconnectPage1Object.SetActive(true);
				m_ReconnectPage2Object.SetActive(false);
			}
			else if (visible && m_ReconnectMainObject.activeSelf)
			{
				m_ReconnectPage1Object.SetActive(false);
				m_ReconnectPage2Object.SetActive(true);
			}
			else
			{
				m_ReconnectPage1Object.SetActive(false);
				m_ReconnectPage2Object.SetActive(false);
			}

			D.NetLog("\n\nSet connection overlay visible? " + visible);

			// This call reactivates the settings button panel, so the final line must run after it
			// to hide that panel while the overlay is visible.
			ShowSettingsMenu(false);

			m_ReconnectMainObject.gameObject.SetActive(visible);
			m_SettingButtonPanel.gameObject.SetActive(!visible);
		}

		/// <summary>
		/// Returns to page 1 before asking the network manager to reconnect.
		/// </summary>
		public void TryReconnect()
		{
			m_ReconnectPage1Object.SetActive(true);
			m_ReconnectPage2Object.SetActive(false);

			MyNetworkManager.Instance.ForceReconnect(false);
		}

		public void DisconnectAndLeaveGame()
		{
			MyNetworkManager.Instance.ForceDisconnect(true, false, MyNetworkManager.DisconnectionReason.GameFullOrNotFound);
		}

		public void LeaveGame()
		{
			KNEvents.Instance.Raise(new LeaveAfterDisconnect());
		}

		/// <summary>
		/// Calls that repeat the current value do nothing, so no duplicate ClientPauseEvent is
		/// raised.
		/// </summary>
		public void SetPauseOverlayVisiable(bool visible)
		{
			D.UILog("Player paused: " + visible);

			if (visible != m_Paused)
			{
				m_Paused = visible;
				KNEvents.Instance.Raise(new ClientPauseEvent() { Paused = m_Paused});
				m_PauseOverlay.gameObject.SetActive(m_Paused);
			}
		}

		public void SetServerBackgroundState(bool isInBackground)
		{
			m_IsServerInBackground = isInBackground;
		}

		/// <summary>
		/// Applies a server state. First it stores the state and forwards it to the specific UI,
		/// then it changes state, so the re-sync steps below read the new CurrentState.
		/// </summary>
		public void SetClientState(BaseClientState clientState)
		{
			D.CoreLog("SetClientState - UIState: " + clientState.UIState + ", IsTutorial: " + clientState.IsTutorial);

			var firstTime = false;
			if (m_ClientState == null)
			{
				firstTime = true;
			}

			m_ClientState = clientState;

			if (m_SpecificClientUI != null)
			{
				m_SpecificClientUI.SetClientState(clientState);
			}

			ChangeState(clientState.UIState);

			var isFinal = EnabledGames.Instance.GetMinigame(ClientSceneContext.LevelName).GameType == GameType.Final;

			// The how-to-play panel is built once, on the first state. Final games pick
			// instructions by FinalGameMode, and no panel is built in Off mode.
			if (firstTime)
			{
				HideHowToPlayPanel();
				if (Setting.UseHowToPlay)
				{
					if (isFinal)
					{
						switch (((FinalClientState)clientState).PlayFinalGame)
						{
							case GameSelection.FinalGameMode.CrownAuction:
								{
									var settings = (FinalUIClientSettings)Setting;
									InitializeHowToPlayPanel(settings.HowToPlayCrownAuctionInstructions, settings.HowToWinCrownAuctionLocalizationKey, settings.AdditionalHowToWinCrownAuctionKeys);
								}
								break;
							case GameSelection.FinalGameMode.On:
								{
									InitializeHowToPlayPanel(Setting.HowToPlayInstructions, Setting.HowToWinLocalizationKey, Setting.AdditionalHowToWinKeys);
								}
								break;
						}
					}
					else
					{
						InitializeHowToPlayPanel(Setting.HowToPlayInstructions, Setting.HowToWinLocalizationKey, Setting.AdditionalHowToWinKeys);
					}
				}
			}
				
			// The ready panel is shown for any game type except Intermezzo while MustPressReady is
			// set. It is filled only when it is not already active, so repeated states do not
			// reroll the tip.
			if(EnabledGames.Instance.GetMinigame(ClientSceneContext.LevelName).GameType != GameType.Intermezzo && 
			   clientState.MustPressReady)
			{
				if (!m_ReadyPanel.activeInHierarchy)
				{
					m_ReadyPanel.SetActive(true);

					var textToDisplay = string.Empty;
					// The tip is a random localized entry from the matching tutorial or normal
					// array, and an empty array leaves the text empty. FinalGameMode.Off always
					// uses one fixed key.
					if (isFinal)
					{
						switch (((FinalClientState)clientState).PlayFinalGame)
						{
							case GameSelection.FinalGameMode.CrownAuction:
								if (m_ClientState.IsTutorial)
								{
									if (((FinalUIClientSettings)Setting).ClientCrownTutorialTips.Length > 0)
										textToDisplay = ((FinalUIClientSettings)Setting).ClientCrownTutorialTips.Random().NapLocalized();
								}
								else if (((FinalUIClientSettings)Setting).ClientCrownTips.Length > 0)
								{
									textToDisplay = ((FinalUIClientSettings)Setting).ClientCrownTips.Random().NapLocalized();
								}
								break;
							case GameSelection.FinalGameMode.On:
								if (m_ClientState.IsTutorial)
								{
									if (Setting.ClientTutorialTips.Length > 0)
										textToDisplay = Setting.ClientTutorialTips.Random().NapLocalized();
								}
								else if (Setting.ClientTips.Length > 0)
								{
									textToDisplay = Setting.ClientTips.Random().NapLocalized();
								}
								break;
							case GameSelection.FinalGameMode.Off:
								textToDisplay = "WALK_GeneralTip".NapLocalized();
								break;
						}
					}
					else
					{
						if (m_ClientState.IsTutorial)
						{
							if (Setting.ClientTutorialTips.Length > 0)
								textToDisplay = Setting.ClientTutorialTips.Random().NapLocalized();
						}
						else if (Setting.ClientTips.Length > 0)
						{
							textToDisplay = Setting.ClientTips.Random().NapLocalized();
						}
					}

					m_DialogueView.AppendFoxMessage(textToDisplay);
					m_ReadyButton.gameObject.SetActive(true);
				}
			}
			else
			{
				m_ReadyPanel.SetActive(false);
			}



			// Gyro input and the indicator follow the new state. The indicator's visibility and
			// its enabled look are set separately.
			m_GenericGyro.enabled = IsGyroEnabled;

			GyroIndicator.gameObject.SetActive(CanShowGyroIndicator);
			GyroIndicator.SetEnabled(IsGyroEnabled);

			// Widgets tied to a state are shown only when their flag is set and CurrentState
			// matches, keeping them in step when flags change without a state change.
			m_GenericTimerPanelWidget.TimerCooldown = m_ClientState.GenericTimerCooldown;
			m_GenericTimerPanelWidget.gameObject.SetActive(m_ClientState.GenericTimerEnabled && CurrentState == m_GenericTimerState);

			m_ActionButtonWidget.SetButtonInteractable(m_ClientState.ActionButtonInteractable);

			m_ActionLauncherWidget.gameObject.SetActive(m_ClientState.ActionLauncherInteractable && CurrentState == UIClientStates.ACTION_LAUNCHER);

			m_SkipButtonWidget.gameObject.SetActive(CurrentState == UIClientStates.SKIP_BUTTON);

			m_ActionSwipeWidget.SetVisibleDirections(m_ClientState.SwipeEnabledDirections);

			// The attract glow and a 500 vibration fire only once per widget, guarded by
			// HasShownGlow, and only while the button is interactable and in ACTION_BUTTON.
			if (CurrentState == UIClientStates.ACTION_BUTTON && m_ClientState.ActionButtonInteractable && m_ClientState.ActionButtonDoAttract && !m_ActionButtonWidget.HasShownGlow)
			{
				Vibration.Vibrate(500, true);
				m_ActionButtonWidget.ShowGlow(true);
			}

			if (m_PlayerDataPanel != null)
			{
				m_PlayerDataPanel.gameObject.SetActive(m_ClientState.PlayerDataPanelEnabled);

				if (PlayerData.LocalData != null && 
					PlayerData.LocalData.Avatar != null)
				{
					m_AnimalImage.SetImageToSpriteFromAtlas(PlayerData.LocalData.Avatar.TextMessageAnimalSticker);
				}

				// The first or a full state resets the baseline, so the difference is 0. For
				// example, last coins 10 and a partial state with 15 give +5, while a full state
				// with 15 gives 0.
				if (firstTime || m_ClientState.IsFullState)
				{
					m_LastCoinsCount = m_ClientState.CoinsCount;
					m_LastCrownsCount = m_ClientState.CrownsCount;
				}

				var coinDiff = m_ClientState.CoinsCount - m_LastCoinsCount;
				m_CoinsCountPanel.SetCurrencyCount(m_ClientState.CoinsCount, coinDiff);

				var crownDiff = m_ClientState.CrownsCount - m_LastCrownsCount;
				m_CrownsCountPanel.SetCurrencyCount(m_ClientState.CrownsCount, crownDiff);
			}

			// The baselines update even when the player data panel is missing, so the next
			// difference is measured from this state.
			m_LastCoinsCount = m_ClientState.CoinsCount;
			m_LastCrownsCount = m_ClientState.CrownsCount;

		}

		/// <summary>
		/// Replaces any earlier panel with a fresh instance, tints the holder's
		/// PlayerColoredGraphic children for the local player and hides the panel. The holder stays
		/// active so that ShowHowToPlayPanel can reveal it.
		/// </summary>
		public void InitializeHowToPlayPanel(HowToPlayInputInstruction[] instructions, string howToWinLocalizationKey, string[] additionalHowToWinKeys)
		{
			m_HowToPlayPrefabHolder.gameObject.SetActive(true);

			if (m_HowToPlayPanel != null)
			{
				Destroy(m_HowToPlayPanel.cachedGameObject);
			}

			m_HowToPlayPanel = Instantiate(m_HowToPlayPanelPrefab, m_HowToPlayPrefabHolder, false);

			m_HowToPlayPanel.Initialize(ClientSceneContext.MiniGame.displayName, instructions, howToWinLocalizationKey, additionalHowToWinKeys);

			foreach (var p in m_HowToPlayPrefabHolder.GetComponentsInChildren<PlayerColoredGraphic>(true))
				p.SetPlayer(PlayerData.LocalData);

			m_HowToPlayPanel.Hide();
		}

		public void HideHowToPlayPanel()
		{
			m_HowToPlayPrefabHolder.gameObject.SetActive(false);
		}

		/// <summary>
		/// A non-empty vibration pattern takes precedence; otherwise the message's single duration
		/// is used.
		/// </summary>
		private void OnVibrateMessage(VibrateMessageEvent e)
		{
			if(e.Message.Pattern != null && e.Message.Pattern.Length > 0)
			{
				Vibration.Vibrate(e.Message.Pattern, -1);
			}
			else
			{
				Vibration.Vibrate(e.Message.Duration, true);
			}
		}

		/// <summary>
		/// Only updates for the local player's Guid retint the UI.
		/// </summary>
		private void OnPlayerDataUpdated(OnPlayerDataUpdated e)
		{
			if (e.Guid == PlayerData.LocalData.Guid)
			{
				TintPlayerColoredElements();
			}
		}

		/// <summary>
		/// Runs when neither paused nor server-in-background, or when ignorePauseState is true. For
		/// example, paused plus ignorePauseState still plays, while paused alone does not.
		/// </summary>
		public void GetPlayersAttention(bool ignorePauseState = false)
		{
			if (!m_Paused && !m_IsServerInBackground || ignorePauseState)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_NOTIFICATION);
				Vibration.Vibrate(Vibration.EVibrationDurations.MEDIUM, false);
			}
		}

		public void OnPlayerPressReady()
		{
			StartCoroutine(SendDelayedReady());
		}

		/// <summary>
		/// Hides the ready button at once so it cannot be pressed again during the ResponseDelay
		/// wait, and only then sends the ready message.
		/// </summary>
		private IEnumerator SendDelayedReady()
		{
			m_DialogueView.AppendAnimalResponse(string.Empty);

			AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
			
			m_ReadyButton.gameObject.SetActive(false);

			yield return new WaitForSeconds(FranticsSettings.FlowConfig.ResponseDelay);

			OnPlayerReady();
		}

		/// <summary>
		/// Sends ReadyToPlayMessage reliably, drops to EMPTY and clears MustPressReady on the
		/// stored state object.
		/// </summary>
		private void OnPlayerReady()
		{
			ClientSceneContext.LevelNetworking.SendToServer(new ReadyToPlayMessage(), NetworkSender.Channel.Reliable);
			ChangeState(UIClientStates.EMPTY);
			m_ClientState.MustPressReady = false;
		}

		/// <summary>
		/// Optionally resets the sabotage order for the new round. It then yields a zero-second
		/// wait.
		/// </summary>
		private IEnumerator OnEnterIntroState(FSMState fromState)
		{
			if (ClientSceneContext.GameRules.Sabotage.ResetToFirstItemOnRoundEnd)
			{
				m_CurrentSabotageIdx = -1;
			}

			yield return new WaitForSeconds(0);
		}

		private void OnExitIntroState(FSMState toState)
		{
			
		}

		private void OnLookAtTVEnter(FSMState fromState)
		{
			m_LookAtTVScreenOverlay.gameObject.SetActive(true);
		}

		private void OnLookAtTVExit(FSMState toState)
		{
			m_LookAtTVScreenOverlay.gameObject.SetActive(false);
		}

		private void OnEnterWaitForOtherPlayersState(FSMState fromState)
		{
			m_WaitForOtherPlayersOverlay.gameObject.SetActive(true);
		}

		private void OnExitWaitForOtherPlayersState(FSMState toState)
		{
			m_WaitForOtherPlayersOverlay.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the 2D calibration widget for GYRO2D and the other widget for any other mode; exit
		/// hides both either way.
		/// </summary>
		private void OnEnterCalibrateState(FSMState fromState)
		{
			if (ClientSceneContext.GameRules.GameControlsMode == EGameControlsMode.GYRO2D)
			{
				m_CalibrateUI2DWidget.gameObject.SetActive(true);
			}
			else
			{
				m_CalibrateUIWidget.gameObject.SetActive(true);
			}
		}

		private void OnUpdateCalibrateState()
		{
		}

		private void OnExitCalibrateState(FSMState toState)
		{
			m_CalibrateUIWidget.gameObject.SetActive(false);
			m_CalibrateUI2DWidget.gameObject.SetActive(false);
		}

		private void OnEnterActionButtonState(FSMState fromState)
		{
			m_ActionButtonWidget.SetButtonInteractable(m_ClientState.ActionButtonInteractable);
			m_ActionButtonWidget.gameObject.SetActive(true);

			if (m_ClientState.ActionButtonInteractable && m_ClientState.ActionButtonDoAttract && GetUsersAttentionWhenControlsAreEnabled)
			{
				GetPlayersAttention();
			}
		}

		/// <summary>
		/// Runs gyro feedback with hysteresis around GyroInvertedZThresholdAlert. For example, with
		/// threshold 0.5 and band 0.1 vibration starts above 0.6 and stops below 0.4, and values in
		/// between keep the current state.
		/// </summary>
		private void OnActionButtonUpdate()
		{
			if (ClientSceneContext.MiniGame.UseGyro && m_GenericGyro.enabled)
			{
				var config = FranticsSettings.FlowConfig;

				if (!m_IsGyroVibrationFeedbackOn && m_GenericGyro.LastZValue > config.GyroInvertedZThresholdAlert + config.GyroVibrationOnOffTreshold)
				{
					m_IsGyroVibrationFeedbackOn = true;
					Vibration.Vibrate(config.GyroVibrationPattern, 0);
				}
				else if (m_IsGyroVibrationFeedbackOn && m_GenericGyro.LastZValue < config.GyroInvertedZThresholdAlert - config.GyroVibrationOnOffTreshold)
				{
					m_IsGyroVibrationFeedbackOn = false;
					Vibration.Cancel();
				}
			}
		}

		/// <summary>
		/// Cancels any gyro vibration before hiding the button, so feedback never outlives the
		/// state.
		/// </summary>
		private void OnExitActionButtonState(FSMState toState)
		{
			m_IsGyroVibrationFeedbackOn = false;
			Vibration.Cancel();

			m_ActionButtonWidget.gameObject.SetActive(false);
		}

		private void OnEnterSkipButtonState(FSMState fromState)
		{
			m_SkipButtonWidget.gameObject.SetActive(true);
		}

		private void OnSkipButtonUpdate()
		{
		}

		private void OnExitSkipButtonState(FSMState toState)
		{
			m_SkipButtonWidget.gameObject.SetActive(false);
		}

		/// <summary>
		/// The launcher is shown only when interactable. Getting attention also needs
		/// ActionButtonDoAttract and the public attention flag.
		/// </summary>
		private void OnEnterActionLauncherState(FSMState fromState)
		{
			m_ActionLauncherWidget.gameObject.SetActive(m_ClientState.ActionLauncherInteractable);

			if (m_ClientState.ActionLauncherInteractable && m_ClientState.ActionButtonDoAttract && GetUsersAttentionWhenControlsAreEnabled)
			{
				GetPlayersAttention();
			}
		}

		private void OnExitActionLauncherState(FSMState toState)
		{
			m_ActionLauncherWidget.gameObject.SetActive(false);
		}

		private void OnEnterActionSwipeState(FSMState fromState)
		{
			m_ActionSwipeWidget.gameObject.SetActive(true);

			if(GetUsersAttentionWhenControlsAreEnabled)
			{
				GetPlayersAttention();
			}
		}

		private void OnExitActionSwipeState(FSMState toState)
		{
			m_ActionSwipeWidget.gameObject.SetActive(false);
		}

		/// <summary>
		/// Falls back to the default key when the settings text is empty, then localizes it.
		/// </summary>
		private void OnEnterWinGameState(FSMState fromState)
		{
			string localizedToDisplay = string.IsNullOrEmpty(Setting.WinGameText) ? "GEN_C_DefaultWin" : Setting.WinGameText;
			ShowMessageText(localizedToDisplay.NapLocalized());
		}

		private void OnExitWinGameState(FSMState toState)
		{
			HideMessageText();
		}

		private void OnEnterLoseGameState(FSMState fromState)
		{
			string localizedToDisplay = string.IsNullOrEmpty(Setting.LostGameText) ? "GEN_C_DefaultLose" : Setting.LostGameText;
			ShowMessageText(localizedToDisplay.NapLocalized());
		}

		private void OnExitLoseGameState(FSMState toState)
		{
			HideMessageText();
		}

		/// <summary>
		/// More than one point selects the plural key, and 1 selects the singular key. A count of 0
		/// logs an error and still shows the singular key. The count is passed as the localization
		/// argument.
		/// </summary>
		private void OnEnterWinRoundState(FSMState fromState)
		{
			if(m_ClientState.PointEarnedInRound == 0)
			{
				D.CoreError("Won round, but PointEarnedInRound is 0!");
			}

			string localizedToDisplayKey = (m_ClientState.PointEarnedInRound > 1) ? "GEN_C_DefaultWinRoundMultiplePoints" : "GEN_C_DefaultWinRound1Point";
			string localized = localizedToDisplayKey.NapLocalized(m_ClientState.PointEarnedInRound.ToString());

			ShowMessageText(localized);
		}

		private void OnExitWinRoundState(FSMState toState)
		{
			HideMessageText();
		}

		private void OnEnterLoseRoundState(FSMState fromState)
		{
			ShowMessageText("GEN_C_DefaultLoseRound".NapLocalized());
		}

		private void OnExitLoseRoundState(FSMState toState)
		{
			HideMessageText();
		}

		/// <summary>
		/// Shows the plain dead text when sabotages are off globally or for this client. Otherwise
		/// it advances the sabotage and fills the choice panel with its sprite and price. It then
		/// lists alive and in-game players, shows the panel and gets the player's attention.
		/// </summary>
		private void OnEnterDeadState(FSMState fromState)
		{
			if (!ClientSceneContext.GameRules.SabotagesEnabled || m_ClientState.SabotagesDisabled)
			{
				ShowMessageText("GEN_C_Dead".NapLocalized());
				return;
			}

			if (ClientSceneContext.GameRules.SabotagesEnabled)
			{
				NextSabotageItem();

				var boostInfo = BoostItemFactory.Instance.GetBoostInfo(CurrentSabotageType);
				var boostSprite = BoostItemFactory.Instance.GetBoostSprite(CurrentSabotageType);
				// These name and description values are localized here, as in the PLAYER_CHOICE
				// entry below.
				m_PlayerChoice.SetDescriptionData(boostSprite, boostInfo.DisplayName.NapLocalized(), boostInfo.Description.NapLocalized(), boostInfo.Price);

				if (m_SpecificClientUI.GetPlayerChoiceDescriptionObject() != null)
					m_SpecificClientUI.GetPlayerChoiceDescriptionObject().SetActive(true);

				m_PlayerChoice.Initialize(m_SpecificClientUI.GetAlivePlayers(), m_SpecificClientUI.GetIngamePlayers());

				m_PlayerChoice.gameObject.SetActive(true);
				GetPlayersAttention();
			}
		}

		/// <summary>
		/// Hides the message text, and when sabotages are on, the choice panel and its description
		/// object too.
		/// </summary>
		private void OnExitDeadState(FSMState toState)
		{
			HideMessageText();

			if (ClientSceneContext.GameRules.SabotagesEnabled)
			{
				if (m_SpecificClientUI.GetPlayerChoiceDescriptionObject() != null)
					m_SpecificClientUI.GetPlayerChoiceDescriptionObject().SetActive(false);
				m_PlayerChoice.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Advances the sabotage and refreshes the description only when sabotages are enabled. The
		/// panel opens either way and always vibrates for 500, ignoring the pause state.
		/// </summary>
		private void OnEnterPlayerChoiceState(FSMState fromState)
		{
			D.CoreLog("OnEnterPlayerChoiceState - fromState: " + ((fromState != null) ? fromState.name.ToString() : "NULL"));

			if (ClientSceneContext.GameRules.SabotagesEnabled)
			{
				NextSabotageItem();
				var boostInfo = BoostItemFactory.Instance.GetBoostInfo(CurrentSabotageType);
				var boostSprite = BoostItemFactory.Instance.GetBoostSprite(CurrentSabotageType);
				m_PlayerChoice.SetDescriptionData(boostSprite, boostInfo.DisplayName.NapLocalized(), boostInfo.Description.NapLocalized(), boostInfo.Price);
			}

			if (m_SpecificClientUI.GetPlayerChoiceDescriptionObject() != null)
				m_SpecificClientUI.GetPlayerChoiceDescriptionObject().SetActive(true);

			m_PlayerChoice.Initialize(m_SpecificClientUI.GetAlivePlayers(), m_SpecificClientUI.GetIngamePlayers());

			m_PlayerChoice.gameObject.SetActive(true);

			Vibration.Vibrate(500, true);
		}

		private void OnExitPlayerChoiceState(FSMState toState)
		{
			D.CoreLog("OnExitPlayerChoiceState - toState: " + ((toState != null) ? toState.name.ToString() : "NULL"));

			if (m_SpecificClientUI.GetPlayerChoiceDescriptionObject() != null)
				m_SpecificClientUI.GetPlayerChoiceDescriptionObject().SetActive(false);

			m_PlayerChoice.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the sabotage timer panel and hands it the cooldown from the current client state.
		/// </summary>
		private void OnEnterSabotageTimer(FSMState from)
		{
			m_SabotageTimerPanel.gameObject.SetActive(true);
			m_SabotageTimerPanel.SabotageCooldown = m_ClientState.SabotageCooldown;
		}

		private void OnExitSabotageTimer(FSMState to)
		{
			m_SabotageTimerPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// On sabotage timer completion, notifies local listeners first and then sends the
		/// completion message reliably to the server.
		/// </summary>
		private void OnSabotageTimerComplete(SabotageTimerPanelUI.SabotageTimerComplete e)
		{		
			KNEvents.Instance.Raise(new ClientSabotageTimerComplete());

			ClientSceneContext.LevelNetworking.SendToServer(new SabotageCooldownCompleteMessage(), NetworkSender.Channel.Reliable);
		}

		private void OnEnterNotEnoughCoins(FSMState fromStat)
		{
			ShowMessageText("GEN_C_NoCoins".NapLocalized());
		}

		private void OnExitNotEnoughCoins(FSMState fromStat)
		{
			HideMessageText();
		}

		/// <summary>
		/// Shows the generic timer panel and hands it the cooldown from the current client state.
		/// </summary>
		private void OnEnterGenericTimer(FSMState from)
		{
			m_GenericTimerPanelWidget.gameObject.SetActive(true);
			m_GenericTimerPanelWidget.TimerCooldown = m_ClientState.GenericTimerCooldown;
		}

		private void OnExitGenericTimer(FSMState to)
		{
			m_GenericTimerPanelWidget.gameObject.SetActive(false);
		}

		/// <summary>
		/// On generic timer completion, notifies local listeners first and then sends the
		/// completion message reliably to the server.
		/// </summary>
		private void OnGenericTimerComplete(GenericTimerPanelUI.TimerComplete e)
		{
			KNEvents.Instance.Raise(new ClientGenericTimerComplete());

			ClientSceneContext.LevelNetworking.SendToServer(new GenericTimerCooldownCompleteMessage(), NetworkSender.Channel.Reliable);
		}

		/// <summary>
		/// Every local skip press becomes a reliable SkipMessage to the server.
		/// </summary>
		private void OnSkipButtonPressed(OnSkipButtonPressedEvent e)
		{

			ClientSceneContext.LevelNetworking.SendToServer(new SkipMessage(), NetworkSender.Channel.Reliable);
		}

		/// <summary>
		/// Keeps only the scene whose level name matches the activated game active, and deactivates
		/// this context's object otherwise.
		/// </summary>
		private void OnGameActivated(SceneLoader.OnGameActivated e)
		{
			D.CoreLog("Game Activated = " + e.Name + ". This Scene = " + ClientSceneContext.LevelName);
			ClientSceneContext.cachedGameObject.SetActive(e.Name == ClientSceneContext.LevelName);
		}

		public void ShowMessageText(string text)
		{
			m_MessageText.gameObject.SetActive(true);
			m_MessageText.SetNapText(text);
		}

		public void HideMessageText()
		{
			m_MessageText.gameObject.SetActive(false);
		}

		/// <summary>
		/// Rebuilds the choice buttons from the specific UI's current player lists, and does
		/// nothing when either part is missing.
		/// </summary>
		public void RefreshPlayerChoiceButtons()
		{
			if (m_PlayerChoice != null && m_SpecificClientUI != null)
			{
				m_PlayerChoice.Initialize(m_SpecificClientUI.GetAlivePlayers(), m_SpecificClientUI.GetIngamePlayers());
			}
		}

		/// <summary>
		/// Indexes the stored OrderedPlayersGuids directly, with no range check here.
		/// </summary>
		public string GetPlayerGuidFromIndex(int playerIdx)
		{
			return m_ClientState.OrderedPlayersGuids[playerIdx];
		}

		/// <summary>
		/// Applies the local player's data to every IPlayerColored under this object, including
		/// inactive ones.
		/// </summary>
		public void TintPlayerColoredElements()
		{
			D.CoreLog("TintPlayerColoredElements - color: " + PlayerData.LocalData.ColorId + "= " + PlayerData.LocalData.UIColor);
			IPlayerColored[] coloredGraphics = GetComponentsInChildren<IPlayerColored>(true);
			foreach (IPlayerColored graphic in coloredGraphics)
			{
				graphic.SetPlayer(PlayerData.LocalData);
			}
		}

		/// <summary>
		/// The settings panel and the settings button panel are mutually exclusive; the event is
		/// raised before either changes.
		/// </summary>
		public void ShowSettingsMenu(bool show)
		{
			KNEvents.Instance.Raise(new SettingVisibilityChanged() { Displayed = show });
			m_SettingsPanel.gameObject.SetActive(show);
			m_SettingButtonPanel.gameObject.SetActive(!show);
		}

		public void ShowHowToPlayPanel()
		{
			m_HowToPlayPanel.Show();
		}

		/// <summary>
		/// Changes only the button's anchored y and keeps its x: -1225 for ASSEMBLY and AUCTIONS,
		/// -895 for CHAIRS, and -455 for DEFAULT or any other value.
		/// </summary>
		public void SetHowToPlayButtonPosition(HowToPlayButtonPositions position)
		{
			switch (position)
			{
				case HowToPlayButtonPositions.ASSEMBLY:
					m_HowToPlayButton.anchoredPosition = new Vector2(m_HowToPlayButton.anchoredPosition.x, -1225);
					break;
				case HowToPlayButtonPositions.AUCTIONS:
					m_HowToPlayButton.anchoredPosition = new Vector2(m_HowToPlayButton.anchoredPosition.x, -1225);
					break;
				case HowToPlayButtonPositions.CHAIRS:
					m_HowToPlayButton.anchoredPosition = new Vector2(m_HowToPlayButton.anchoredPosition.x, -895);
					break;
				case HowToPlayButtonPositions.DEFAULT:
					m_HowToPlayButton.anchoredPosition = new Vector2(m_HowToPlayButton.anchoredPosition.x, -455);
					break;
				default:
					m_HowToPlayButton.anchoredPosition = new Vector2(m_HowToPlayButton.anchoredPosition.x, -455);
					break;
			}
		}

		/// <summary>
		/// Passes the message to the message bar with a fixed 1.5f second argument.
		/// </summary>
		public void ShowMessageBar(string message)
		{
			m_MessageBar.ShowMessage(message, 1.5f);
		}
		
		/// <summary>
		/// A state not registered here falls back to EMPTY. Unlike the enum overload, this overload
		/// does not mirror the change into the specific UI.
		/// </summary>
		public override void ChangeState(FSMState newState)
		{
			if (HasState(newState))
			{
				base.ChangeState(newState);
			}
			else
			{
				base.ChangeState(UIClientStates.EMPTY);
			}
		}

		/// <summary>
		/// Each machine falls back to EMPTY on its own. For example, MOVEMENT exists here, so if
		/// the specific UI lacks it, this UI enters MOVEMENT while the specific UI goes to EMPTY.
		/// </summary>
		public override void ChangeState(System.Enum newState)
		{
			if (HasState(newState))
			{
				base.ChangeState(newState);
			}
			else
			{
				base.ChangeState(UIClientStates.EMPTY);
			}

			if (m_SpecificClientUI != null)
			{
				if (m_SpecificClientUI.HasState(newState))
				{
					m_SpecificClientUI.ChangeState(newState);
				}
				else
				{
					m_SpecificClientUI.ChangeState(UIClientStates.EMPTY);
				}
			}
		}
	}
}
