/*
 * Base behaviour for menu screens driven by a parent SelScreenNavigator. Activating a screen makes
 * its CanvasGroup interactable and, on the inactive-to-active edge, starts a transition and
 * selects a default control; while that transition is open, Update ignores input. Pressing the
 * back button runs the OnGoBack hook first, then asks the navigator to switch to m_BackController.
 * Subclasses can also rebuild wrap-around left/right navigation for a scroll view.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LansaRex;
using LansaRex.Build;
using LansaRex.UI;

#pragma warning disable CS0169 // The field is never used
#pragma warning disable CS0649 // Field is never assigned to

namespace Frantics
{
public class SelBaseScreenController : MonoBehaviour
{
    [SerializeField]
    protected SelBaseScreenController m_BackController;
    protected SelScreenNavigator.TransitionType m_DefaultBackTransition = SelScreenNavigator.TransitionType.Back;

    /// <summary>
    /// Looked up through the parent hierarchy on every access, so the screen must sit under a
    /// SelScreenNavigator for Navigator, Messages and GoBack to work.
    /// </summary>
    protected SelScreenNavigator Navigator { get { return GetComponentInParent<SelScreenNavigator>(); } }
    protected SelMessagePanel Messages { get { return Navigator.GetComponentInChildren<SelMessagePanel>(); } }
    
    public bool IsInTransititon { get; private set; }

    /// <summary>
    /// Read and written through the CanvasGroup alpha; any alpha above zero counts as visible.
    /// </summary>
    public bool IsVisible
    {
        get { return GetComponent<CanvasGroup>().alpha > 0; }
        set { GetComponent<CanvasGroup>().alpha = value ? 1 : 0; }
    }
    
    private bool m_IsActive = false;
    public bool IsActive
    {
        get { return m_IsActive; }
        set
        {
            bool wasActive = m_IsActive;
            m_IsActive = value;

            GetComponent<CanvasGroup>().interactable = m_IsActive;
            GetComponent<CanvasGroup>().blocksRaycasts = m_IsActive;

            // OnWillAppear runs only on the false-to-true change, so setting true again while
            // already active only reapplies the CanvasGroup flags; the transition flag then stays
            // set until OnTransitionComplete is called.
            if (!wasActive && m_IsActive)
            {
                IsInTransititon = true;
                OnWillAppear();
            }

        }
    }

    public virtual void ResetScreen()
    {

    }

    public virtual GameObject FindDefaultSelectable()
    {
        var item = GetComponentsInChildren<Selectable>().FirstOrDefault();
        return item ? item.gameObject : null;
    }

    protected virtual void OnWillAppear()
    {
        var selectedItem = FindDefaultSelectable();
        // Focus is moved only while active and only when some Selectable child exists.
        if (IsActive && selectedItem != null) 
        {
            EventSystem.current.SetSelectedGameObject( selectedItem );
        }
    }

    public virtual void OnTransitionComplete()
    {
        IsInTransititon = false;
    }

    protected virtual void OnGoBack() { }

    protected virtual void Update()
    {
        if ( IsActive == false || IsInTransititon ==  true )
        {
            return;
        }
		// Japan builds use Submit as the back button; all other builds use Cancel.
		bool isJapanBuild = RuntimeBuildSettings.RuntimeInstance.IsJapanBuild();
        if ( WindowFocusManager.GetButtonDown(transform, isJapanBuild ? "Submit" : "Cancel" )
        && m_BackController != null )
        {
        	OnGoBack ();
            GoBack();
        }
    }

    protected void GoBack()
    {
        Navigator.SwitchController( this, m_BackController, m_DefaultBackTransition );
    }
    protected void UpdateScrollNavigation(SelScrollView scrollView)
    {
        //Keep the rests here like destroying button to make sure all buttons
        //are ready to span
        this.StartEndOfFrameAction(()=> {                      
            var buttons = scrollView.GetComponentsInChildren<SelMenuButton>();
            for ( int i = 0; i < buttons.Length; ++i )
            {
                if (buttons[i].gameObject == null) {
                    continue;
                }
                Button button = buttons[i].GetComponent<Button>();
                var menuNavigation = button.navigation;
                // Neighbours wrap around: with three buttons, button 0 goes left to button 2 and
                // button 2 goes right to button 0.
                int left = i == 0 ? buttons.Length - 1 : i - 1;
                int right = i == buttons.Length - 1 ? 0 : i + 1;

                menuNavigation.selectOnLeft = buttons[left].GetComponent<Button>();
                menuNavigation.selectOnRight = buttons[right].GetComponent<Button>();
                menuNavigation.mode = Navigation.Mode.Explicit;
                button.navigation = menuNavigation;
            }
        });
    }
	}
}
