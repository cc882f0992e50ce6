/*
 * Shows a 0 to 1 value as a filled ring and as a dial rotated clockwise by the same fraction of a
 * turn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    public class DialTimer : MonoBehaviour
    {
        [SerializeField]
        Image m_FillImg;
        [SerializeField]
        RectTransform m_DialImg;

        [SerializeField, Range(0.0f, 1.0f)]
        float m_Value;

        public void SetNormalizedValue(float val)
        {
            m_Value = Mathf.Clamp01(val);
            m_FillImg.fillAmount = val;
            // A negative Z angle turns clockwise, so 0.25 rotates the dial 90 degrees.
            m_DialImg.rotation = Quaternion.Euler(0, 0, -val * 360.0f);
        }
    }
}
