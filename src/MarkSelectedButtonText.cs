/*
 * Variant of MarkSelected that recolours the first TextMeshProUGUI child, searching inactive
 * children too, instead of the button image.
 */
using TMPro;
using UnityEngine;

public class MarkSelectedButtonText : MarkSelected
{
    TextMeshProUGUI m_Text;

    protected override void Awake()
    {
        base.Awake();

        m_Text = GetComponentInChildren<TextMeshProUGUI>(true);
        // Replaces the default colour captured by the base class; base Awake still needs a
        // Selectable with an image.
        m_DefaultColor = m_Text.color;
    }

    protected override void SetSelected(bool selected)
    {
        if (selected)
        {
            m_Text.color = SelectColor;
        }
        else
        {
            m_Text.color = m_DefaultColor;
        }
    }
}
