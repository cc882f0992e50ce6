/*
 * Each LateUpdate, in edit mode too, moves this RectTransform onto the target's world position. It
 * then clamps its anchored x so that its width stays inside the parent rect, and inside a further
 * margin on each side. The own and parent RectTransforms are looked up once and cached.
 */
using UnityEngine;

namespace Frantics.UI
{

    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class AttemptFollowUI : MonoBehaviour
    {
        RectTransform m_CachedRectTransform;
        RectTransform m_CachedParentRectTransform;
        RectTransform CachedRectTransform
        {
            get
            {
                if (m_CachedRectTransform == null)
                {
                    m_CachedRectTransform = GetComponent<RectTransform>();
                }
                return m_CachedRectTransform;
            }
        }
        RectTransform CachedParentRectTransform
        {
            get
            {
                if (m_CachedParentRectTransform == null)
                {
                    // Needs a parent: with none, transform.parent is null and this line throws.
                    m_CachedParentRectTransform = transform.parent.GetComponent<RectTransform>();
                }
                return m_CachedParentRectTransform;
            }
        }
        [SerializeField]
        RectTransform m_Target;

        [SerializeField]
        float m_xMarginWidth = 50.0f;

        void LateUpdate()
        {
            CachedRectTransform.position = m_Target.position;

            float parentHalfWidth = CachedParentRectTransform.rect.width / 2.0f;
            // sizeDelta equals the rect width only when the left and right anchors coincide.
            float myHalfWidth = CachedRectTransform.sizeDelta.x / 2.0f;

            Vector2 currentAnchoredPos = CachedRectTransform.anchoredPosition;

            // These bounds treat anchored x as measured from the parent's centre, so x must stay
            // within ±(parentHalf − myHalf).
            if (currentAnchoredPos.x < (myHalfWidth - parentHalfWidth))
            {
                currentAnchoredPos.x = (myHalfWidth - parentHalfWidth);
            }

            if (currentAnchoredPos.x > (parentHalfWidth - myHalfWidth))
            {
                currentAnchoredPos.x = (parentHalfWidth - myHalfWidth);
            }

            // Clamp with the margin included. For example, a parent 1000 wide (half 500), a width
            // of 200 (half 100) and a margin of 50 limit x to [-350, 350].
            currentAnchoredPos.x = Mathf.Clamp(currentAnchoredPos.x, -parentHalfWidth + myHalfWidth + m_xMarginWidth, parentHalfWidth - myHalfWidth - m_xMarginWidth);
            
            CachedRectTransform.anchoredPosition = currentAnchoredPos;
        }
    }
}
