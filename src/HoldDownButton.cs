/*
 * Raises a HoldDownButton_OnHoldingButtonEvent with true when the button is pressed and false when
 * it is released. Both are ignored while the Button is not interactable, so a button made
 * non-interactable mid-hold sends no release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalvoNor;

[RequireComponent(typeof(Button))]
public class HoldDownButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    // Internal References //
    Button m_ThisButton;

    // Properties //
    public Button UIButton
    {
        // The Button is looked up once and cached.
        get
        {
            if (m_ThisButton == null)
            {
                m_ThisButton = GetComponent<Button>();
            }
            return m_ThisButton;
        }
    }

    // IPointerDown and IPointerUp //

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!UIButton.interactable) { return; }
        KNEvents.Instance.Raise(new HoldDownButton_OnHoldingButtonEvent(this.gameObject, eventData, true));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!UIButton.interactable) { return; }
        KNEvents.Instance.Raise(new HoldDownButton_OnHoldingButtonEvent(this.gameObject, eventData, false));
    }
}
