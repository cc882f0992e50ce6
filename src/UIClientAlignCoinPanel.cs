/*
 * Keeps a parent indicator horizontally inside the canvas minus a margin, and moves the arrow by
 * the distance the parent was pushed back. In Awake the canvas half width is read from the nearest
 * parent Canvas; with none, the default of 621 is kept.
 */
using UnityEngine;

public class UIClientAlignCoinPanel : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_ArrowIndicator;

    [SerializeField]
    private RectTransform m_ParentIndicator;

    private float m_WidthParentOffset = 10f;

    private float m_WidthArrowffset = 23.7f;
    private float m_HeightArrowOffset = 15.5f;

    private float m_CanvasHalfWidth = 621f;

    private void Awake()
    {
        Canvas containerCanvas = GetComponentInParent<Canvas>();
        if (containerCanvas != null)
        {
            m_CanvasHalfWidth = containerCanvas.GetComponent<RectTransform>().sizeDelta.x / 2.0f;
        }
    }

    public void UpdatePosition()
    {
        float localPosX = m_ParentIndicator.localPosition.x;
        float halfWidth = m_ParentIndicator.sizeDelta.x / 2.0f;

        // Resets the arrow to its base offset on every call, so earlier shifts do not build up.
        m_ArrowIndicator.localPosition = new Vector2(m_WidthArrowffset, m_HeightArrowOffset);

        if ((localPosX - halfWidth) < (-m_CanvasHalfWidth + m_WidthParentOffset))
        {
            Vector3 parentPos = m_ParentIndicator.localPosition;
            // For example, with a canvas half width of 621, a margin of 10 and a parent half width
            // of 100, the leftmost centre is -511. A parent at -600 gives a delta of -89, the
            // parent moves to -511 and the arrow x becomes 23.7 − 89 = -65.3.
            float delta = parentPos.x - (-m_CanvasHalfWidth + m_WidthParentOffset + halfWidth);
            parentPos.x = -m_CanvasHalfWidth + m_WidthParentOffset + halfWidth;
            m_ParentIndicator.localPosition = parentPos;

            m_ArrowIndicator.localPosition = new Vector2(m_WidthArrowffset + delta, m_HeightArrowOffset);
        }

        // Mirror of the left case, using localPosX as read before any left correction.
        if ((localPosX + halfWidth) > (m_CanvasHalfWidth - m_WidthParentOffset))
        {
            Vector3 parentPos = m_ParentIndicator.localPosition;
            float delta = parentPos.x - (m_CanvasHalfWidth - m_WidthParentOffset - halfWidth);
            parentPos.x = m_CanvasHalfWidth - m_WidthParentOffset - halfWidth;
            m_ParentIndicator.localPosition = parentPos;

            m_ArrowIndicator.localPosition = new Vector2(m_WidthArrowffset + delta, m_HeightArrowOffset);
        }
    }
}
