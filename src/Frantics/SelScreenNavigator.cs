/*
 * Hosts a set of SelBaseScreenController screens on one canvas, slides between them, and reports
 * the final game selection or a cancel to its listeners. Awake creates the shared button-hint bar,
 * forces this canvas's sorting order, hides every screen and turns off selection handling.
 * OnEnable activates the first screen two end-of-frames later and pushes window focus; OnDisable
 * pops that focus and resets every screen, so the next enable starts fresh. Screens call
 * SwitchController to move between each other, PlayGames to finish, and CancelNavigator to leave.
 * Update opens the help overlay on the triangle button.
 */
using DG.Tweening;
using Frantics.Cust;
using Frantics.PELLERIXGameAnalytics;
using LansaRex;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using GalvoNor;

namespace Frantics {

    public class SelScreenNavigator : SelectableNavigationBase, ICustSceneContextInjector {

        [SerializeField]
        private GameObject m_UIButtonsAvailablePrefab;

        private UIButtonsAvailable m_UIButtonsAvailable;

        public delegate void OnGamesSelectedEvent(GameSelection selection);

        /// <summary>
        /// PlayGames and CancelNavigator invoke these delegates directly, so a handler must be
        /// assigned before either one is reached.
        /// </summary>
        public OnGamesSelectedEvent OnGamesSelected;

        public delegate void OnNavigatorCancelledEvent();

        public OnNavigatorCancelledEvent OnCancelled;

        [SerializeField]
        private SelBaseScreenController m_FirstController;

        public enum TransitionType { Forward, Back, Bottom, Top }

        /// <summary>
        /// Duration in seconds of both slide tweens in SwitchController.
        /// </summary>
        private float m_TransitionTime = 0.33f;

        public bool AllowClosing = true;

        /// <summary>
        /// Update reads this every frame while the navigator is visible, so it must be set by then.
        /// </summary>
        public CustSceneContext Cust { get; set; }

        public UIButtonsAvailable UIButtonsAvailable {
            get {
                return m_UIButtonsAvailable;
            }
        }

        private float ScreenWidth {
            get {
                return Screen.width;
            }
        }

        private float ScreenHeight {
            get {
                return Screen.height;
            }
        }

        protected override void Awake() {
            base.Awake();
            this.Inject(gameObject);

            // The hint bar is created as a child and stretched to fill the navigator; screens set
            // its labels through UIButtonsAvailable.
            m_UIButtonsAvailable = Instantiate(m_UIButtonsAvailablePrefab, transform).GetComponent<UIButtonsAvailable>();
            m_UIButtonsAvailable.GetComponent<RectTransform>().StretchToFull();

            var rect = GetComponent<RectTransform>();
            rect.anchorMax = Vector2.one;
            rect.localScale = Vector3.one;

            // With overrideSorting on, sorting order 10 draws this canvas above canvases that have
            // a lower order.
            GetComponent<Canvas>().overrideSorting = true;
            GetComponent<Canvas>().sortingOrder = 10;

            // Every screen starts hidden and inactive, and selection handling stays off until
            // SetFirstControllerActive turns it back on.
            DisableAllControllers();

            m_HandleSelection = false;
        }

        private void DisableAllControllers() {
            foreach (var controller in GetComponentsInChildren<SelBaseScreenController>()) {
                controller.IsVisible = false;
                controller.IsActive = false;
            }
        }

        private void SetFirstControllerActive() {
            // Any screen left over from a previous session is hidden first, then the first screen
            // is snapped to the centre with no tween.
            DisableAllControllers();
            m_FirstController.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            m_FirstController.IsVisible = true;
            m_FirstController.IsActive = true;
            m_FirstController.OnTransitionComplete();

            m_HandleSelection = true;
            // The first screen's default selectable becomes the remembered selection once handling
            // is turned back on.
            m_LastSelected = m_FirstController.FindDefaultSelectable();
            WindowFocusManager.Instance.PushFocus(this);
        }

        protected override void OnEnable() {
            base.OnEnable();
            StartCoroutine(SetActiveDelayed());
            // The runtime type name is passed, so a subclass reports its own name.
            WWSGAHelper.SendMenuScreen(GetType().ToString());
        }

        protected override void OnDisable() {
            // This pops the focus pushed in SetFirstControllerActive.
            WindowFocusManager.Instance.PopFocus(this);
            base.OnDisable();
            foreach (var controller in GetComponentsInChildren<SelBaseScreenController>()) {
                controller.ResetScreen();
            }
        }

        /// <summary>
        /// Activation happens two end-of-frames after enabling, not inside OnEnable itself.
        /// </summary>
        private IEnumerator SetActiveDelayed() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            SetFirstControllerActive();
        }

        public void SwitchController(SelBaseScreenController from, SelBaseScreenController to, TransitionType transition) {
            Vector2 fromNewPos = new Vector2(0, 0);
            Vector2 toStartPos = new Vector2(0, 0);

            // The offsets are whole screen sizes. For example, on a 1920-wide screen, Forward
            // slides from to x = -1920 while to starts at x = 1920 and slides to 0. Bottom sends
            // from up and brings to in from below.
            switch (transition) {
                case TransitionType.Forward:
                    fromNewPos.x = -ScreenWidth;
                    toStartPos.x = ScreenWidth;
                    break;

                case TransitionType.Back:
                    fromNewPos.x = ScreenWidth;
                    toStartPos.x = -ScreenWidth;
                    break;

                case TransitionType.Bottom:
                    fromNewPos.y = ScreenHeight;
                    toStartPos.y = -ScreenHeight;
                    break;

                case TransitionType.Top:
                    fromNewPos.y = -ScreenHeight;
                    toStartPos.y = ScreenHeight;
                    break;
            }

            // DOKill stops any running tween on this rect, so a quick second switch does not fight
            // an unfinished one.
            from.GetComponent<RectTransform>().DOKill();
            from.GetComponent<RectTransform>().DOAnchorPos(fromNewPos, m_TransitionTime);
            // The selection is cleared so nothing on the outgoing screen stays highlighted.
            EventSystem.current.SetSelectedGameObject(null);
            // The outgoing screen becomes inactive at once, but its IsVisible is left unchanged
            // while it slides off.
            from.IsActive = false;

            to.GetComponent<RectTransform>().DOKill();
            // The incoming screen is placed off-screen before it becomes visible, so it never
            // shows at its old position.
            to.GetComponent<RectTransform>().anchoredPosition = toStartPos;
            to.IsVisible = true;
            to.IsActive = true;
            // OnTransitionComplete runs only when the slide finishes, 0.33 seconds later, not when
            // the switch starts.
            to.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, m_TransitionTime).OnComplete(() => { 
                to.OnTransitionComplete();
            });
        }

        public void CancelNavigator() {
            // When AllowClosing is false, a cancel is ignored and no listener hears about it.
            if (AllowClosing) {
                EventSystem.current.SetSelectedGameObject(null);
                OnCancelled();
            }
        }

        void Update() {
            // Help opens only while the navigator is visible and help is not already showing.
            if (this.IsVisible && !Cust.CustServerUI.UIHelp.IsVisible) {
                if (WindowFocusManager.GetKeyDownWithoutModifiers(this.cachedTransform, PS4ControllerMap.BUTTON_TRIANGLE)) {
                    Cust.CustServerUI.ShowHelp();
                }
            }
        }

        public void PlayGames(GameSelection selection) {
            // A null or invalid selection is logged and dropped, and OnGamesSelected is not
            // raised.
            if (selection == null || !selection.IsValid(FranticsSettings.FlowConfig)) {
                Debug.LogError("Invalid or unplayable game pack selected: " + selection);
                return;
            }

            D.CoreLog("GameSelection set to: " + selection, null);

            EventSystem.current.SetSelectedGameObject(null);
            OnGamesSelected(selection);
        }
    }
}
