/*
 * Builds a scrolling list of minigame buttons from the flow config's selectable minigames, sorted
 * by difficulty, and turns a pressed button into a one-game quick-play selection. Awake subscribes
 * to the scroll view's callbacks, and Start then fills the scroll view. Selecting a button fills
 * the message area with that game's details. Pressing a button builds a GameSelection, gives it to
 * the custom options controller with this screen as the back target, and hands it to
 * Navigator.PlayGames. Each time the screen appears, it sets the shared button-hint labels and
 * refreshes the scroll's navigation.
 */
using Frantics.Wrapper;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics {

    public class SelQuickgamePickerController : SelBaseScreenController {

        [SerializeField]
        private SelScrollView m_TopScroll;

        [SerializeField]
        private GameObject m_TopButtonPrefab;

        [SerializeField]
        private SelCustomOptionsController m_CustomOptionsController;

        private void Awake() {
            // The handlers are attached before Start adds any buttons; SelScrollView raises a
            // press only when a handler is attached, so without this, clicks would do nothing.
            m_TopScroll.OnItemPressed += OnItemPressed;
            m_TopScroll.OnItemSelected += OnItemSelected;
        }

        private void Start() {
            // Each configured name is resolved through EnabledGames; OrderBy is a stable sort, so
            // difficulties 3, 1, 1 give the two 1s in their configured order, followed by the 3.
            var minigames = FranticsSettings.FlowConfig.SelectableMinigames
                .Select(name => EnabledGames.Instance.GetMinigame(name))
                .OrderBy(x => x.Difficulty)
                .ToList();

            foreach (var minigame in minigames) {
                // The prefab must carry a SelMinigameButton; AddItem then wires its events and
                // moves it under the scroll content.
                var button = Instantiate(m_TopButtonPrefab).GetComponent<SelMinigameButton>();
                button.ActionInfo = minigame.levelName;
                button.Minigame = minigame;
                m_TopScroll.AddItem(button.gameObject);
            }
        }

        protected override void OnWillAppear() {
            base.OnWillAppear();

            var uiBtnsAvailable = Navigator.UIButtonsAvailable;

            // These labels go to the navigator's shared hint bar, so each screen must set its own
            // set whenever it appears.
            var uiBtnDict = new Dictionary<ButtonsAvailableType, string> {
                { ButtonsAvailableType.CIRCLE, "BTN_Back".NapLocalized() },
                { ButtonsAvailableType.CROSS, "BTN_Select".NapLocalized() },
                { ButtonsAvailableType.TRIANGLE, "BTN_Help".NapLocalized() },
                { ButtonsAvailableType.SELECT, "BTN_Settings".NapLocalized() }
            };

            uiBtnsAvailable.SetAllButtons(uiBtnDict);

            // This runs on every appearance, after Start has added the buttons, so navigation
            // covers the whole list.
            UpdateScrollNavigation(m_TopScroll);
        }

        private void OnItemPressed(GameObject item) {
            var button = item.GetComponent<SelMinigameButton>();

            Debug.Log("Pressed minigame: " + button.Minigame.levelName);
            // Each press creates a new selection that holds only the pressed game.
            var selection = ScriptableObject.CreateInstance<GameSelection>();
            selection.AddGame(button.Minigame.levelName, -1);
            Debug.Log("Selection: " + selection);
            
            // On an invalid selection the method returns before the options controller or
            // navigator are touched, so the screen stays unchanged.
            if (!selection.IsValid(FranticsSettings.FlowConfig)) {
                Debug.LogWarning("Selection not playable!");
                return;
            }

            // Quick play turns off intermezzos, the final game, how-to-win and favourites, and
            // marks the selection as a quick game.
            selection.IntermezzoMode = GameSelection.IntermezzosMode.Off;
            selection.FinalMode = GameSelection.FinalGameMode.Off;
            selection.IsQuickGame = true;
            selection.CanPlayGameHowToWin = false;
            selection.FoxFavoritesEnabled = false;
            selection.Mode = GameSelection.GameMode.QUICK_GAME;

            // The options controller must get the selection and its back target before PlayGames;
            // PlayGames checks validity again before raising OnGamesSelected.
            m_CustomOptionsController.GameSelection = selection;
            m_CustomOptionsController.BackController = this;
            m_CustomOptionsController.SetOptionsAvailable(false, false, true);

            Navigator.PlayGames(selection);
        }

        private void OnItemSelected(GameObject item) {
            var button = item.GetComponent<SelMinigameButton>();
            // The name and description go through localization, while colour and difficulty are
            // passed as stored.
            Messages.SetMessage(button.Minigame.displayName.NapLocalized(), button.Minigame.Description.NapLocalized(), button.Minigame.UIColor, button.Minigame.Difficulty);
        }
    }
}
