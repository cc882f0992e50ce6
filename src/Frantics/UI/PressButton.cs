/*
 * Wraps a UI Button so that presses and releases become events. A press can play a sound and sets
 * the animator's Interacted flag. It also hides the glow, can vibrate, and raises
 * OnButtonPressedEvent with the button's ID. A release raises OnButtonReleasedEvent with the time
 * held. SetButtonInteractable sets both the Button's interactable flag and the tint of the listed
 * graphics, and raises an activation notification when the button turns interactable.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalvoNor;
using System.Collections.Generic;

namespace Frantics.UI
{
[RequireComponent(typeof(Button))]
public class PressButton : ExtendedMonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region Member Variables
    // Inspector //
    [SerializeField]
    Color m_DisabledColor;

    [SerializeField]
    Text m_ButtonText;

    [SerializeField]
    List<Graphic> m_GraphicElementsToUpdate = new List<Graphic>();

    /// <summary>
    /// Passed unchanged with both press and release events.
    /// </summary>
    [SerializeField]
    private byte m_ButtonID;

    [SerializeField]
    private bool m_DisableClicks;

    [SerializeField]
    private Image m_ButtonIcon;

    [SerializeField]
    private bool m_DoTriggerSound = false;

    [SerializeField]
    private AudioList.Sounds m_TriggerSound = AudioList.Sounds.GEN_BUTTON_PRESS;

    [SerializeField]
    private long m_OnPressVibrationDuration;

    // Internal References //
    Button m_ThisButton;

    // Private //
    float m_PressedButtonTime = 0;

    [SerializeField]
    private Animator m_GlowAnim;
    private bool m_HasShownGlow = false;
    private Animator m_Animator;

	public bool PlaySoundOnTrigger
	{
		get { return m_DoTriggerSound; }
		set { m_DoTriggerSound = value; }
	}

    public long PressVibrationDuration
    {
        set { m_OnPressVibrationDuration = value; }
    }

    // Check if this button has already played glow
    public bool HasShownGlow
    {
        get { return m_HasShownGlow; }
    }
    #endregion

    #region Properties
    /// <summary>
    /// The Button is fetched on first use and cached; RequireComponent makes sure one exists on the
    /// object.
    /// </summary>
    public Button UIButton
    {
        get
        {
            if (m_ThisButton == null)
            {
                m_ThisButton = GetComponent<Button>();
            }
            return m_ThisButton;
        }
    }
    #endregion

    #region Methods
    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponent<Animator>();
    }

    public void ChangeText(string newtext)
    {
        m_ButtonText.text = newtext;
    }

    public void SetTextureForButton(Sprite sprite)
    {
        AtlasLoader.SetImageToSpriteFromAtlas(m_ButtonIcon, sprite);
    }

    /// <summary>
    /// Should be used instead of interactable fields!!!
    /// Is used to visually show if a button is interactable or not
    /// </summary>
    public void SetButtonInteractable(bool isInteractable)
    {
        for (int i = 0; i < m_GraphicElementsToUpdate.Count; i++)
        {
            if (isInteractable)
            {
                // When enabling, a graphic carrying PlayerColoredGraphic is recolored for the
                // local player if one exists. Any other graphic, or any graphic when there is no
                // local player, takes the Button's normal color.
                Graphic graphicComponent = m_GraphicElementsToUpdate[i];
                PlayerColoredGraphic playerColoredGraphicComponent = graphicComponent.GetComponent<PlayerColoredGraphic>();
                if (playerColoredGraphicComponent != null && PlayerData.LocalData != null)
                {
                    graphicComponent.GetComponent<PlayerColoredGraphic>().SetPlayer(PlayerData.LocalData);
                }
                else
                {
                    m_GraphicElementsToUpdate[i].color = UIButton.colors.normalColor;
                }
            }
            else
            {
                m_GraphicElementsToUpdate[i].color = m_DisabledColor;
            }
        }

        // The comparison runs before the assignment below, so the notification fires only on a
        // change from non-interactable to interactable, not when the button was already
        // interactable.
        if (UIButton.interactable != isInteractable && isInteractable)
        {
            KNEvents.Instance.Raise(new Notification_ActivationEvent());
        }

        UIButton.interactable = isInteractable;
    }

    // IPointerDown and IPointerUp //

    public void OnPointerDown(PointerEventData eventData)
    {
        // Off mobile, positive pointer IDs are ignored. Unity's event system gives mouse buttons
        // negative IDs, so mouse presses and touch ID 0 still pass.
        if (!UIButton.interactable || m_DisableClicks || (eventData.pointerId > 0 && !Application.isMobilePlatform))
        {
            return; 
        }

        if (m_DoTriggerSound)
            AudioHelper.PlayAudio(m_TriggerSound);

        if (m_Animator != null)
        {
            m_Animator.SetBool("Interacted", true);
        }
            
        // Press time used by OnPointerUp: a press at 3.2 s and a release at 3.9 s give a held time
        // of 0.7.
        m_PressedButtonTime = Time.time;

        D.UILog("Button was pressed");

        KNEvents.Instance.Raise(new OnButtonPressedEvent(gameObject, eventData, m_ButtonID));

        ShowGlow(false);

        // Zero or a negative value leaves the press without vibration.
        if( m_OnPressVibrationDuration > 0 )
        {
            Vibration.Vibrate(m_OnPressVibrationDuration, true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Same filter as the press, checked against the state at release time.
        if (!UIButton.interactable || m_DisableClicks || (eventData.pointerId > 0 && !Application.isMobilePlatform))
        {
            return;
        }

        D.UILog("Button was released");

        KNEvents.Instance.Raise(new OnButtonReleasedEvent(gameObject, eventData, m_ButtonID, Time.time - m_PressedButtonTime));
    }

    public void ShowGlow(bool show)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (m_GlowAnim)
        {
            m_GlowAnim.SetBool("Show", show);
        }

        // Set on any call while the object is active, including ShowGlow(false) from a press.
        // While the object is inactive, the call changes nothing.
        m_HasShownGlow = true;
    }
    #endregion
}
}
