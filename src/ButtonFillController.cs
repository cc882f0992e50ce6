/*
 * Drives a UI Image's fill from a value, clamped to the 0 to 1 range.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonFillController : GalvoNor.BaseGameObject
{
    [SerializeField]
    Image m_FillImage = null;

    public void SetFill(float fill)
    {
        m_FillImage.fillAmount = Mathf.Clamp01(fill);
    }
}
