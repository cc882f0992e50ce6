/*
 * Builds and drives the server-side menu UI for the Cust scene: button hints, the minigame picker,
 * the joined-players panel, the help and first-time-end overlays, network info and the intro
 * title. Awake creates the prefab instances under this transform, wires the picker and
 * player-manager events and subscribes to server IP changes, and Start then closes the picker and
 * hides game info. The help and first-time-end overlays share m_ActiveUI and m_WasBlurred. Each
 * show method records which widgets are active, hides them and turns blur on, and the matching
 * hide method reactivates those widgets and clears the list. Picker selections are passed on to
 * the game state.
 */
using DG.Tweening;
using Frantics;
using LansaRex;
using System.Collections;
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Frantics.UI;
using LansaRex.CameraSystem;
using Frantics.UIServer;

namespace Frantics.Cust
{
    public class CustServerUI : UIServerGameSpecific, ICustSceneContextInjector
    {
        [SerializeField]
        private GameObject m_UIButtonsAvailablePrefab;
        /// <summary>
        /// Created in Awake from m_UIButtonsAvailablePrefab; its first child also becomes the
        /// parent of m_GameModeWidget.
        /// </summary>
        private UIButtonsAvailable m_UIButtonsAvailable;
        [SerializeField]
        private SelScreenNavigator m_MinigamePickerPrefab;
        private SelScreenNavigator m_MinigamePicker;
        /// <summary>
        /// The picker's Canvas; the overlays disable it rather than deactivating the picker, so the
        /// picker's active state and AllowClosing survive the overlay.
        /// </summary>
        private Canvas m_MinigameCanvas;
        [SerializeField]
        private UIServerPlayersJoined m_PlayersJoinedPrefab;
        private UIServerPlayersJoined m_PlayersJoined;
        private CameraEffectsController m_CameraEffectsController;

        [SerializeField] private Animator m_IntroTitleAnimator;
        [SerializeField] private GameObject m_FranticsLogo;

        [SerializeField] private CustGameInfoUI m_GameInfoUI;

        [SerializeField] private RectTransform m_GameModeWidget;
        [SerializeField]
        private TMP_Text m_GameModeTitleText;
        [SerializeField]
        private TMP_Text m_GameModeTitleTextScaler;

        /// <summary>
        /// Filled by Inject in Awake; nearly every method dereferences it, so Awake needs a context
        /// to be found.
        /// </summary>
        public CustSceneContext Cust { get; set; }

        public UIButtonsAvailable UIButtonsAvailable
        {
            get
            {
                return m_UIButtonsAvailable;
            }
        }

        [SerializeField] private UIHelp m_UIHelpPrevab;
        private UIHelp m_UIHelp;

        public UIHelp UIHelp
        {
            get
            {
                return m_UIHelp;
            }
        }
        [SerializeField]
        private UIFirstTimeEnd m_UIFirstTimeEndPrefab;
        private UIFirstTimeEnd m_UIFirstTimeEnd;

        public UIFirstTimeEnd UIFirstTimeEnd
        {
            get
            {
                return m_UIFirstTimeEnd;
            }
        }

        /// <summary>
        /// Blur state captured when an overlay opens; HideHelp restores it.
        /// </summary>
        private bool m_WasBlurred;
        /// <summary>
        /// Widgets hidden by the most recent overlay show call; the hide methods reactivate them
        /// and empty the list.
        /// </summary>
        private List<GameObject> m_ActiveUI = new List<GameObject>();

        [SerializeField] private UINetworkInfo m_NetworkInfo;

        public bool IsPickerVisible
        {
            // Uses activeInHierarchy, so this is also false when a parent is inactive; disabling
            // m_MinigameCanvas does not affect it.
            get { return (m_MinigamePicker.gameObject.activeInHierarchy); }
        }

        protected override void Awake()
        {
            base.Awake();

            // Must run before Cust.PlayerManager is used further down in Awake.
            this.Inject(gameObject);

            m_IntroTitleAnimator.gameObject.SetActive(false);

            m_UIButtonsAvailable = Instantiate(m_UIButtonsAvailablePrefab, transform).GetComponent<UIButtonsAvailable>();
            m_UIButtonsAvailable.transform.localPosition = Vector3.zero;
            // A zero sizeDelta makes the rect match its anchors exactly, so with stretched anchors
            // it fills the parent.
            m_UIButtonsAvailable.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            m_UIButtonsAvailable.SetAllButtons(new Dictionary<ButtonsAvailableType, string>
            {
                { ButtonsAvailableType.TRIANGLE, "BTN_ChangeGameMode".NapLocalized() },
                { ButtonsAvailableType.CIRCLE, "BTN_Back".NapLocalized() },
                { ButtonsAvailableType.CROSS, "BTN_Select".NapLocalized() },
                { ButtonsAvailableType.SQUARE, "BTN_Help".NapLocalized() },
            });

            // The mode widget moves into the button bar's first child and is placed first there,
            // so it shows and hides together with the bar.
            m_GameModeWidget.SetParent(m_UIButtonsAvailable.transform.GetChild(0));
            m_GameModeWidget.SetAsFirstSibling();

            m_CameraEffectsController = Camera.main.GetComponent<CameraEffectsController>();

            m_MinigamePicker = Instantiate(m_MinigamePickerPrefab, cachedTransform);
            m_MinigamePicker.OnGamesSelected += OnGamesSelected;
            m_MinigamePicker.OnCancelled += OnNavigatorCancelled;
            m_MinigamePicker.gameObject.SetActive(false);
            m_MinigameCanvas = m_MinigamePicker.GetComponent<Canvas>();

            m_PlayersJoined = Instantiate(m_PlayersJoinedPrefab, cachedTransform);
            // Starts at zero; later counts come from the PlayerManager add and remove events wired
            // below.
            m_PlayersJoined.UpdateJoinedPlayers(0);
            m_PlayersJoined.gameObject.SetActive(false);

            this.Cust.PlayerManager.OnPlayerAdded += m_PlayersJoined.OnPlayerAdded;
            this.Cust.PlayerManager.OnPlayerRemoved += m_PlayersJoined.OnPlayerRemoved;           

            // Hides the shortcuts and the network info panel until something asks for them.
            SetShortcutsVisible(false);

            m_UIHelp = this.InstantiateUIAndStretch(m_UIHelpPrevab, cachedTransform);
            m_UIHelp.gameObject.SetActive(false);
            m_UIHelp.UICamera = Cust.ServerUI.UICamera;

            m_UIFirstTimeEnd = this.InstantiateUIAndStretch(m_UIFirstTimeEndPrefab, cachedTransform);
            m_UIFirstTimeEnd.gameObject.SetActive(false);

            KNEvents.Instance.AddListener<Frantics.Core.MyNetworkManager.ServerIPConfigChanged>(OnServerIPConfigChanged);
            m_NetworkInfo.gameObject.SetActive(false);
        }

        private void OnServerIPConfigChanged(MyNetworkManager.ServerIPConfigChanged c)
        {
            m_NetworkInfo.UpdateInfo(c.IPAddress, c.WifiInfo);

            // A non-empty Wi-Fi name is the only condition for showing the panel; the IP and Wi-Fi
            // info are pushed even when the panel stays hidden.
            bool valid = !string.IsNullOrEmpty(c.WifiInfo.WifiName);

            m_NetworkInfo.gameObject.SetActive(valid);
        }

        protected override void Start()
        {
            base.Start();

            // Closes the picker with closing allowed, which also restores the shortcuts and the
            // avatar and message panels and turns blur off.
            ShowMinigamePicker(false, true);
            ShowGameInfo(false);

            bool valid = !string.IsNullOrEmpty(MyNetworkManager.Instance.HotspotInfo.WifiName);
            m_NetworkInfo.gameObject.SetActive(valid);
        }

        public void SetShortcutsVisible(bool visible)
        {
            m_UIButtonsAvailable.gameObject.SetActive(visible);

            // Network info is shown only when the shortcuts are shown and the hotspot name is
            // non-empty.
            bool valid = !string.IsNullOrEmpty(MyNetworkManager.Instance.HotspotInfo.WifiName);
            m_NetworkInfo.gameObject.SetActive(visible && valid);
        }

        public void ShowMinigamePicker(bool show, bool allowClosing)
        {
            // Blur tracks the picker, on while it is open; the shortcut, avatar and message panels
            // do the opposite.
            if (Cust != null)
                Cust.CameraEffectsController.BlurEnabled = show;

            SetShortcutsVisible(!show);
            Cust.ServerUI.AvatarPanelVisible = !show;
            Cust.ServerUI.MessagePanelVisible = !show;
            m_MinigamePicker.gameObject.SetActive(show);
            m_MinigamePicker.AllowClosing = allowClosing;
            // Player limits are recomputed on every open and close.
            Cust.CustPlayerManager.UpdateNeededPlayersLimits();
        }

        public void ShowGameInfo(bool showHeader, bool showLogo = false)
        {
            m_GameInfoUI.gameObject.SetActive(showHeader);
            // The logo needs the request and also neither overlay active; the mode widget is shown
            // exactly when the logo is not requested.
            m_FranticsLogo.gameObject.SetActive(showLogo && !m_UIHelp.isActiveAndEnabled && !m_UIFirstTimeEnd.isActiveAndEnabled);
            m_GameModeWidget.gameObject.SetActive(!showLogo);
        }

        private void OnGamesSelected(GameSelection selection)
        {
            ((CustGameState)Cust.GameState).SelectMinigames(selection);
        }

        public void SetGameSelected(GameSelection selection)
        {
            m_GameInfoUI.SetGameSelection(selection);
            SetGameSelection(selection);
        }

        private void OnNavigatorCancelled()
        {
            ShowMinigamePicker(false, true);

            // Example: with PlayerCount 0 the world canvas and header stay hidden and the logo is
            // shown; with 3 players the header shows (the picker was just hidden) and the mode
            // widget replaces the logo.
            Cust.CustPlayerManager.EnableWorldCanvas(Cust.PlayerManager.PlayerCount > 0);
            ShowGameInfo(!Cust.CustServerUI.IsPickerVisible && Cust.PlayerManager.PlayerCount > 0,
                Cust.PlayerManager.PlayerCount == 0);
        }

        public void HideHint()
        {
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
        }

        public void EnableBlur(bool enable)
        {
            m_CameraEffectsController.BlurEnabled = enable;
        }

        /// <summary>
        /// A coroutine that waits one length of the state reported on layer 0, then hides the title
        /// and turns blur off.
        /// </summary>
        public IEnumerator PlayIntroTitleAnimation()
        {
            m_IntroTitleAnimator.gameObject.SetActive(true);

            m_IntroTitleAnimator.Play("IntroTitle");
            m_IntroTitleAnimator.enabled = true;
            yield return new WaitForSeconds(m_IntroTitleAnimator.GetCurrentAnimatorStateInfo(0).length);

            m_IntroTitleAnimator.gameObject.SetActive(false);
            EnableBlur(false);
        }

        public void UpdateMessage(string infoText)
        {
            m_GameInfoUI.SetMessage(infoText);
        }

        private void SetGameSelection(GameSelection selection)
        {
            // Only these three modes set the title; any other mode keeps the previous text, which
            // the scaler still copies.
            switch (selection.Mode)
            {
                case GameSelection.GameMode.FOX_PICKS:
                    m_GameModeTitleText.SetNapText("GEN_FoxPick_A".NapLocalized().HTMLCapitalized());
                    break;

                case GameSelection.GameMode.QUICK_GAME:
                    // A quick game is titled with the display name of its first minigame.
                    MiniGame mg = selection.GetMiniGameAtIndex(0);

                    m_GameModeTitleText.SetNapText(mg.displayName.NapLocalized().HTMLCapitalized());
                    break;

                case GameSelection.GameMode.CUSTOM_SESSION:
                    m_GameModeTitleText.SetNapText(selection.LocalizedTitle.HTMLCapitalized());
                    break;
            }

            // Mirrors the final title into the scaler text so both stay identical.
            m_GameModeTitleTextScaler.SetNapText(m_GameModeTitleText.text);
        }

        public void ShowHelp()
        {
            // Does nothing while the options menu forbids showing or hiding; with no UIOptions
            // instance it proceeds.
            if (UIOptions.Instance != null && !UIOptions.Instance.CanShowOrHide)
                return;

            m_WasBlurred = Cust.CameraEffectsController.BlurEnabled;
            Cust.CameraEffectsController.BlurEnabled = true;

            // Only widgets that are active now are recorded, so HideHelp will not reactivate ones
            // that were already hidden.
            if (m_IntroTitleAnimator.gameObject.activeSelf)
                m_ActiveUI.Add(m_IntroTitleAnimator.gameObject);

            if (m_GameInfoUI.gameObject.activeSelf)
                m_ActiveUI.Add(m_GameInfoUI.gameObject);

            if (m_FranticsLogo.gameObject.activeSelf)
                m_ActiveUI.Add(m_FranticsLogo.gameObject);

            if (m_GameModeWidget.gameObject.activeSelf)
                m_ActiveUI.Add(m_GameModeWidget.gameObject);

            if (m_UIButtonsAvailable.gameObject.activeSelf)
                m_ActiveUI.Add(m_UIButtonsAvailable.gameObject);

            m_MinigameCanvas.enabled = false;
            if (m_GameModeWidget.gameObject.activeSelf)
                m_ActiveUI.Add(m_GameModeWidget.gameObject);

            for (int i = 0; i < m_ActiveUI.Count; i++)
            {
                m_ActiveUI[i].SetActive(false);
            }

            m_UIHelp.gameObject.SetActive(true);
            m_UIHelp.Show();
        }

        public void HideHelp()
        {
            // Closes the help panel and then undoes exactly what ShowHelp changed.
            m_UIHelp.HideInternal();

            Cust.CameraEffectsController.BlurEnabled = m_WasBlurred;
            m_MinigameCanvas.enabled = true;

            for (int i = 0; i < m_ActiveUI.Count; i++)
            {
                m_ActiveUI[i].SetActive(true);
            }

            // Emptied so the next overlay starts a fresh record.
            m_ActiveUI.Clear();
        }

        [ContextMenu("DebugShowFirstTimeEnd")]
        public void DebugShowFirstTimeEnd()
        {
            ShowFirstTimeEnd(1);
        }

        public void ShowFirstTimeEnd(int slideIdx)
        {
            m_WasBlurred = Cust.CameraEffectsController.BlurEnabled;
            Cust.CameraEffectsController.BlurEnabled = true;

            if (m_IntroTitleAnimator.gameObject.activeSelf)
                m_ActiveUI.Add(m_IntroTitleAnimator.gameObject);

            if (m_GameInfoUI.gameObject.activeSelf)
                m_ActiveUI.Add(m_GameInfoUI.gameObject);

            if (m_FranticsLogo.gameObject.activeSelf)
                m_ActiveUI.Add(m_FranticsLogo.gameObject);

            if (m_GameModeWidget.gameObject.activeSelf)
                m_ActiveUI.Add(m_GameModeWidget.gameObject);

            if (m_UIButtonsAvailable.gameObject.activeSelf)
                m_ActiveUI.Add(m_UIButtonsAvailable.gameObject);

            m_MinigameCanvas.enabled = false;
            if (m_GameModeWidget.gameObject.activeSelf)
                m_ActiveUI.Add(m_GameModeWidget.gameObject);

            for (int i = 0; i < m_ActiveUI.Count; i++)
            {
                m_ActiveUI[i].SetActive(false);
            }

            m_UIFirstTimeEnd.gameObject.SetActive(true);
            // ShowSlide reports whether the slide can be shown; on false, HideFirstTimeEnd runs at
            // the end and undoes all of the steps below.
            bool enabled = m_UIFirstTimeEnd.ShowSlide(slideIdx);

            // Each CustPlayer's client gets an accept button while the overlay is up, and the
            // states are pushed to clients with the EMPTY UI state.
            Cust.PlayerManager.ForEach<CustPlayer>((p) =>
            {
                p.ClientState.ShowAcceptButton = true;
            });
            Cust.PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.EMPTY);

            SetShortcutsVisible(false);
            // Options stay disabled until HideFirstTimeEnd enables them again.
            UIOptions.Instance.DisableOption = true;

            if (!enabled)
                HideFirstTimeEnd();
        }

        public void HideFirstTimeEnd()
        {
            // The shortcuts are turned on whatever their state was before the overlay.
            SetShortcutsVisible(true);
            m_UIFirstTimeEnd.HideExternal();

            // Blur is switched off outright here rather than restored from m_WasBlurred.
            Cust.CameraEffectsController.BlurEnabled = false;
            m_MinigameCanvas.enabled = true;

            for (int i = 0; i < m_ActiveUI.Count; i++)
            {
                m_ActiveUI[i].SetActive(true);
            }

            m_ActiveUI.Clear();

            Cust.PlayerManager.ForEach<CustPlayer>((p) =>
            {
                p.ClientState.ShowAcceptButton = false;
            });

            UIOptions.Instance.DisableOption = false;
        }
    }
}
