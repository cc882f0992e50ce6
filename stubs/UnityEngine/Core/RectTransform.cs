// Stand-in for the engine's RectTransform (UnityEngine): anchors, pivot, sizeDelta and anchoredPosition with the
// engine's layout math (the local position and rect follow from them and from the parent's rect); nothing is drawn.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition = new Vector2(0f, 0f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        // The point of the parent's rect (in the parent's local space) that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                RectTransform parentRect = m_Parent as RectTransform;
                if (parentRect == null)
                {
                    return new Vector2(0f, 0f);
                }
                Rect r = parentRect.rect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
            }
        }

        internal override Vector3 LocalPositionValue
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
            }
            set
            {
                Vector2 reference = AnchorReference;
                m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                m_LocalPosition = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                float dx = value.x - current.x;
                float dy = value.y - current.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * (1f - m_Pivot.x), m_AnchoredPosition.y + dy * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y));
            }
            set
            {
                Vector2 current = offsetMax;
                float dx = value.x - current.x;
                float dy = value.y - current.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * m_Pivot.x, m_AnchoredPosition.y + dy * m_Pivot.y);
            }
        }

        /// <summary>The rectangle in local space: its size is the parent's size between the anchors plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                float width = m_SizeDelta.x;
                float height = m_SizeDelta.y;
                RectTransform parentRect = m_Parent as RectTransform;
                if (parentRect != null)
                {
                    Rect p = parentRect.rect;
                    width += p.width * (m_AnchorMax.x - m_AnchorMin.x);
                    height += p.height * (m_AnchorMax.y - m_AnchorMin.y);
                }
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }
    }
}
