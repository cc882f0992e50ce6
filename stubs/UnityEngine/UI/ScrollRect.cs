// Stand-in for the engine's ScrollRect (UnityEngine.UI): keeps content, viewport, scroll settings, velocity and the normalized position
// (0..1 per axis); setting the position invokes onValueChanged. Nothing scrolls by itself, since nothing is laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private MovementType m_MovementType = MovementType.Elastic;

        [SerializeField]
        private bool m_Inertia = true;

        [SerializeField]
        private float m_DecelerationRate = 0.135f;

        [SerializeField]
        private float m_ScrollSensitivity = 1.0f;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // Each changed axis fires onValueChanged on its own, so setting (0.5, 0.5) from (0, 1)
            // gives two calls, the first with (0.5, 1).
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_MovementType == MovementType.Clamped)
            {
                value = Mathf.Clamp01(value);
            }

            float current = axis == 0 ? m_NormalizedPosition.x : m_NormalizedPosition.y;
            if (current == value)
            {
                return;
            }

            m_NormalizedPosition = axis == 0 ? new Vector2(value, m_NormalizedPosition.y) : new Vector2(m_NormalizedPosition.x, value);
            // Invoked at once from the setter here; Unity invokes onValueChanged from LateUpdate
            // after the content has moved, with the position worked out from the content's bounds.
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }
    }
}
