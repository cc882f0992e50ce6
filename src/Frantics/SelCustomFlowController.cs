/*
 * Builds a custom selection of minigames. The top scroll view holds one button per chosen game
 * plus a trailing add or accept button; pressing add or a game opens the minigame picker, which
 * reports back through AddGame to append or replace an entry, and pressing accept validates and
 * saves the selection before returning to the pack list. The square button deletes the highlighted
 * game. m_Selected, m_AddNewGame and m_CustomSelection are state shared by these handlers, and a
 * game button's sibling index doubles as that game's index in the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalvoNor;

namespace Frantics
{
public class SelCustomFlowController : SelBaseScreenController
{
    [SerializeField]
    private SelScrollView m_TopScroll;
    [SerializeField]
    private GameObject m_CustomButtonPrefab;
    [SerializeField]
    private SelMinigamePickerController m_MinigamePicker;
    [SerializeField]
    private SelBaseScreenController m_PackListController;
    /// <summary>
    /// True when the next AddGame call should append a game rather than replace the one at
    /// m_Selected; set by pressing add and by ResetScreen.
    /// </summary>
    private bool m_AddNewGame = false;
    
    [SerializeField]
    private SelMenuButton m_AddMinigameButton;
    [SerializeField]
    private SelMenuButton m_AcceptButton;

    /// <summary>
    /// The highlighted game entry, or null while add or accept is highlighted; deleting and
    /// replacing both act on it.
    /// </summary>
    private GameObject m_Selected;
    private GameSelection m_CustomSelection;

    private void Awake()
    {
        m_TopScroll.OnItemPressed += OnItemPressed;
        m_TopScroll.OnItemSelected += OnItemSelected;
        if (m_CustomSelection == null) {
            m_CustomSelection = ScriptableObject.CreateInstance<GameSelection>();
        }
    }

    public override void ResetScreen()
    {
        base.ResetScreen();
        // Passing true includes inactive children, so whichever of add or accept is hidden is
        // found too, which is why both are excluded by object.
        var minigameButtons = GetComponentsInChildren<SelMinigameButton>(true);
        foreach (var item in minigameButtons)
        {           
            if (item.gameObject != m_AddMinigameButton.gameObject && 
                item.gameObject != m_AcceptButton.gameObject) {
                DestroyImmediate(item.gameObject);
            }
        }
        m_CustomSelection = ScriptableObject.CreateInstance<GameSelection>();
        m_AddNewGame = true;
    }

    protected override void OnWillAppear()
    {
        Dictionary<ButtonsAvailableType, string> buttons = new Dictionary<ButtonsAvailableType, string>();
        buttons.Add(ButtonsAvailableType.CIRCLE, NapLocStringExtensions.NapLocalized("BTN_Back"));
        buttons.Add(ButtonsAvailableType.CROSS, NapLocStringExtensions.NapLocalized("BTN_Select"));
        buttons.Add(ButtonsAvailableType.SQUARE, NapLocStringExtensions.NapLocalized("BTN_Remove"));
        buttons.Add(ButtonsAvailableType.TRIANGLE, NapLocStringExtensions.NapLocalized("BTN_Help"));
        buttons.Add(ButtonsAvailableType.SELECT, NapLocStringExtensions.NapLocalized("BTN_Settings"));
        Navigator.UIButtonsAvailable.SetAllButtons(buttons);

        var allButtons = GetComponentsInChildren<Selectable>();
        foreach (var button in allButtons) {
            var menuNavigation = button.navigation;
            // Controls here use automatic navigation only while active; UpdateScrollNavigation
            // later sets explicit wrap-around links for the scroll's menu buttons at end of frame,
            // after this loop.
            menuNavigation.mode = IsActive ? Navigation.Mode.Automatic : Navigation.Mode.None;
            button.navigation = menuNavigation;
        }
        // OnGoBack can leave the selection null, so a fresh empty one is made before
        // RefreshLastButton counts its games.
        if (m_CustomSelection == null) {
            m_CustomSelection = ScriptableObject.CreateInstance<GameSelection>();
        }
        RefreshLastButton(forceSelect:true);
        UpdateScrollNavigation(m_TopScroll);
    }
    private void RefreshLastButton( bool forceSelect = false)
    {
        // Four or more games make the trailing button accept instead of add; forceSelect moves
        // focus to whichever of the two is shown.
        if (m_CustomSelection.Games.Count >= 4)
        {
            m_AcceptButton.gameObject.SetActive(true);
            m_AddMinigameButton.gameObject.SetActive(false);
            if (forceSelect) {
                EventSystem.current.SetSelectedGameObject(m_AcceptButton.gameObject);
            }
        }
        else
        {
            m_AcceptButton.gameObject.SetActive(false);
            m_AddMinigameButton.gameObject.SetActive(true);
            if (forceSelect) {
                EventSystem.current.SetSelectedGameObject(m_AddMinigameButton.gameObject);
            }
        }
    }
    protected override void OnGoBack() 
    {  
        base.OnGoBack();
        var elements = m_TopScroll.GetComponentsInChildren<SelMenuButton>();
        // Destroys every menu button in the scroll except the last one and drops the selection, so
        // the next appearance starts with an empty one.
        for ( int i = 0; i < elements.Length - 1; ++i )
        {
            Destroy( elements[i].gameObject );
            m_CustomSelection = null;
        }
    }
    private void SaveGameSelection()
    {
        Debug.Log("Selection: " + m_CustomSelection);
        // An invalid selection leaves the screen where it is, with only a warning logged.
        if (!m_CustomSelection.IsValid(FranticsSettings.FlowConfig))
        {
            Debug.LogWarning("Selection not playable!");
            return;
        }
        ServerPrefs.Instance.SaveGameSelection(m_CustomSelection);
        ServerPrefs.Instance.Save();
        Navigator.SwitchController(this, m_PackListController, SelScreenNavigator.TransitionType.Back);
    }
    private void OnItemPressed( GameObject item )
    {
        var button = item.GetComponentInChildren<SelMenuButton>();
       
        if(button.ActionInfo == "accept")
        {
            SaveGameSelection();
        }
        else
        {
            // Any press other than accept opens the picker; pressing a game entry leaves
            // m_AddNewGame false so the pick replaces that game.
            m_AddNewGame = button.ActionInfo == "add";            
            Debug.Log("Action info: " + button.ActionInfo);
            Navigator.SwitchController(this, m_MinigamePicker, SelScreenNavigator.TransitionType.Bottom);
        }
    }
    protected override void Update()
    {
        base.Update();
        if(IsActive == false || IsInTransititon == true)
        {
            return;
        }
        // Needs m_Selected, which OnItemSelected sets only for game entries, so square on add or
        // accept does nothing.
        if(Input.GetKeyDown(PS4ControllerMap.BUTTON_SQUARE) && m_Selected != null)
        {
            DeleteSelectedGame();
        }
    }

    private void DeleteSelectedGame()
    {        
        var removedGameObject = m_Selected;
        var siblingIndex  = removedGameObject.transform.GetSiblingIndex();
        // Worked out before removal: with three games, deleting sibling 2 makes it the last, so
        // RefreshLastButton focuses the trailing button; otherwise focus goes to the button that
        // followed it.
        bool wasLast = siblingIndex == m_CustomSelection.Games.Count -1;
        
        Debug.Log("Index:" + siblingIndex);
        m_CustomSelection.RemoveGame(siblingIndex);
        var items = m_TopScroll.GetComponentsInChildren<SelMenuButton>();
        // Taken while the list still includes the removed button, so index + 1 is the entry right
        // after it.
        var next = items[siblingIndex + 1];
        DestroyImmediate(removedGameObject); 
        
        RefreshLastButton(forceSelect:wasLast);
        if (wasLast == false) {
            EventSystem.current.SetSelectedGameObject(next.gameObject);
        }
               
        UpdateScrollNavigation(m_TopScroll);
    }

    private void OnItemSelected( GameObject item )
    {
        var button = item.GetComponentInChildren<SelMenuButton>();
        // The Remove hint is faded on add and accept, since only game entries can be deleted.
        if (button.ActionInfo == "accept" || button.ActionInfo == "add") {
            Navigator.UIButtonsAvailable.ChangeButtonsFaded(ButtonsAvailableType.SQUARE, true);
        } else {
            Navigator.UIButtonsAvailable.ChangeButtonsFaded(ButtonsAvailableType.SQUARE, false);
        }
        m_Selected = null;
        var title = NapLocStringExtensions.NapLocalizedUpper("GEN_CustomGame");
        if (button.ActionInfo == "add") {
            Messages.SetMessage(title, NapLocStringExtensions.NapLocalized("GEN_AddGame"));
        } else if (button.ActionInfo == "accept") {
            Messages.SetMessage(title, NapLocStringExtensions.NapLocalized("GEN_Menu_Custom_Pack_Ready"));
        } else {
            Debug.Log("Seletedddddddd: " + button.ActionInfo);
            m_Selected = item;
            // The button's sibling index is used as the game's index in the selection.
            MiniGame currentGame = m_CustomSelection.GetMiniGameAtIndex(button.transform.GetSiblingIndex());
            Messages.SetMessage(NapLocStringExtensions.NapLocalized(currentGame.displayName), 
                                NapLocStringExtensions.NapLocalized(currentGame.Description),
                                currentGame.UIColor, currentGame.Difficulty);
        }
    }

    public void AddGame(MiniGame minigame)
    {        
        if (m_AddNewGame == true)
        {
            var entry = Instantiate(m_CustomButtonPrefab).GetComponent<SelMinigameButton>();
            entry.Minigame = minigame;
            entry.ActionInfo = minigame.levelName;
            m_TopScroll.AddItem(entry.gameObject);            
            m_CustomSelection.AddGame(minigame.levelName,-1);
            // Moves the new button to its game's index so it sits before the trailing button;
            // adding a third game puts it at sibling 2.
            entry.transform.SetSiblingIndex(m_CustomSelection.Games.Count -1);

        }
        else
        {
            var button = m_Selected.GetComponent<SelMinigameButton>();
            button.Minigame = minigame;
            button.ActionInfo = minigame.levelName;
            // Replaces the game at the highlighted button's sibling index and points that button
            // at the new pick.
            m_CustomSelection.ReplaceGame(m_Selected.transform.GetSiblingIndex(), minigame.levelName);
        }
    }
}
}
