/*
 * Recolours a Selectable's image when the EventSystem selects it, restores the colour captured in
 * Awake when it is deselected, and raises SelectableSelectedEvent only on selection. Subclasses
 * override SetSelected to change what reacts.
 */
using GalvoNor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MarkSelected : BaseGameObject, ISelectHandler, IDeselectHandler
{
    public Color SelectColor;

    protected Selectable m_Selectable;
    protected Color     m_DefaultColor;

    public event SelectableSelected SelectableSelectedEvent;

    protected override void Awake()
    {
        base.Awake();

        m_Selectable = GetComponent<Selectable>();
        // The default colour is captured once, so the same object must have a Selectable with an
        // image when Awake runs.
        m_DefaultColor = m_Selectable.image.color;
    }

    public void OnSelect(BaseEventData eventData)
    {
        SetSelected(true);

        // The null check skips the call when there are no subscribers.
        if (SelectableSelectedEvent != null)
        {
            SelectableSelectedEvent.Invoke(m_Selectable);
        }
    }
    public void OnDeselect(BaseEventData eventData)
    {
        SetSelected(false);
    }

    protected virtual void SetSelected(bool selected)
    {
        if (selected)
        {
            m_Selectable.image.color = SelectColor;
        }
        else
        {
            m_Selectable.image.color = m_DefaultColor;
        }
    }
}
