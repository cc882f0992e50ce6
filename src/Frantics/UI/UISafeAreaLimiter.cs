/*
 * Shrinks this RectTransform to the device safe area and pads the parent canvas's CanvasScaler to
 * match. Awake finds the canvas and caches its original reference height, then UpdateSafeArea runs
 * once. UpdateSafeArea runs again whenever Update sees the canvas's y scale change. Each run
 * measures how far each safe-area edge sits from its screen edge. Those insets become the
 * RectTransform offsets, and the top and bottom insets are also added to the scaler's reference
 * height.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    public class UISafeAreaLimiter : BaseGameObject
    {
        [SerializeField]
        private RectTransform m_CanvasTransform;

        CanvasScaler m_CanvasScaler;

        [SerializeField]
        private bool m_IgnoreScale;

        [SerializeField]
        private float m_MinimumAspectRatio = .25f;
        [SerializeField]
        private float m_MaximumAspectRatio = 1f;

        /// <summary>
        /// When set, UpdateSafeArea builds its safe area from the four inset fields below instead
        /// of the platform's Screen.safeArea edges.
        /// </summary>
        [SerializeField]
        private bool UseDebugSafeArea;
        [SerializeField]
        private float Left;
        [SerializeField]
        private float Right;
        [SerializeField]
        private float Top;
        [SerializeField]
        private float Bottom;

        /// <summary>
        /// Starts at 0, so the first Update with a non-zero canvas scale always triggers a
        /// recalculation.
        /// </summary>
        private float lastScale;
        /// <summary>
        /// Reference height as it was before any padding, so each recalculation starts from it and
        /// padding from earlier runs never piles up.
        /// </summary>
        private float m_OriginalReferenceHeight;

        protected override void Awake()
        {
            base.Awake();
            
            // If no canvas was assigned in the inspector, the nearest Canvas among the parents is
            // used.
            if(m_CanvasTransform == null)
            {
                Canvas runtimeCanvas = GetComponentInParent<Canvas>();
                if(runtimeCanvas != null)
                {
                    m_CanvasTransform = runtimeCanvas.GetComponent<RectTransform>();
                }
            }

            if(m_CanvasTransform != null)
            {
                m_CanvasScaler = m_CanvasTransform.GetComponent<CanvasScaler>();
                // This needs a CanvasScaler on the canvas object.
                m_OriginalReferenceHeight = m_CanvasScaler.referenceResolution.y;
                
            }

            UpdateSafeArea();
        }

        void Update()
        {
            // Canvas scale can change after Awake, for example when the scaler reacts to a
            // resolution change, so the layout is rebuilt whenever the y scale differs from the
            // last value seen.
            if(m_CanvasTransform.localScale.y != lastScale)
            {
                lastScale = m_CanvasTransform.localScale.y;
                UpdateSafeArea();
            }
        }

        [ContextMenu("Update")]
        private void UpdateSafeArea()
        {
            Rect m_SafeArea = Screen.safeArea;

            if (UseDebugSafeArea)
            {
                m_SafeArea.xMin = Left;
                m_SafeArea.xMax = m_SafeArea.width - Right;
                m_SafeArea.yMin = Bottom;
                m_SafeArea.yMax = m_SafeArea.height - Top;
            }

            // Distances in pixels from each screen edge to the matching safe-area edge. For a
            // 1080x2340 screen with safe area yMin 60 and yMax 2250, bottom is 60 and top is 90.
            float prevOffset_Bottom = (m_SafeArea.yMin);
            float prevOffset_Top = (Screen.height - m_SafeArea.yMax);
            float prevOffset_Left = (m_SafeArea.xMin);
            float prevOffset_Right = (Screen.width - m_SafeArea.xMax);

            // Because this is forced on, the divisions below always use 1, so the offsets stay in
            // raw screen pixels whatever the canvas scale is.
            m_IgnoreScale = true;

            float restrictedHeight = (Screen.height - (prevOffset_Top + prevOffset_Bottom));
            float restrictedWidth = (Screen.width - (prevOffset_Left + prevOffset_Right));

            D.UILog("Screen: " + Screen.width + ", " + Screen.height + " | Safe Area: " + m_SafeArea + ", xMin: " + m_SafeArea.xMin + ", xMax: " + m_SafeArea.xMax + ", yMin: " + m_SafeArea.yMin + ",  yMax: " + m_SafeArea.yMax, null);

            float ratio = restrictedWidth / restrictedHeight;

            float clampedHeight = restrictedHeight;
            float clampedWidth = restrictedWidth;

            D.UILog("Previous Width & Height: " + restrictedWidth + ", " + restrictedHeight + ", New Width & Height: " + clampedWidth + ", " + clampedHeight + ", Aspect Ration: " + ratio + " | ScaleX: " + m_CanvasTransform.localScale.x + ", ScaleY: " + m_CanvasTransform.localScale.y, null);

            RectTransform rectTransform = GetComponent<RectTransform>();
            float offset_Left = prevOffset_Left / (m_IgnoreScale ? 1f : m_CanvasTransform.localScale.x);
            float offset_Right = prevOffset_Right / (m_IgnoreScale ? 1f : m_CanvasTransform.localScale.x);
            float offset_Top = prevOffset_Top / (m_IgnoreScale ? 1f : m_CanvasTransform.localScale.y);
            float offset_Bottom = prevOffset_Bottom / (m_IgnoreScale ? 1f : m_CanvasTransform.localScale.y);

            // The reference height becomes the cached height plus both vertical insets. With an
            // original height of 1920 and insets of 90 and 60, it becomes 2070.
            Vector2 scalerpadding = m_CanvasScaler.referenceResolution;
            scalerpadding.y = m_OriginalReferenceHeight + offset_Top + offset_Bottom;
            m_CanvasScaler.referenceResolution = scalerpadding;
            D.UILog("Canvas scaler reference res: " + scalerpadding, null);

            D.UILog("Left Offset: " + offset_Left + ", Right Offset: " + offset_Right + ", Bottom Offset: " + offset_Bottom + ", Top Offset: " + offset_Top, null);
            // offsetMax is measured inward from the top-right anchor, so right and top are
            // negated. With the example insets, the rect ends up 60 below its top anchor and 60
            // above its bottom anchor at the bottom, and 90 below at the top.
            rectTransform.offsetMax = new Vector2(-offset_Right, -offset_Top);
            rectTransform.offsetMin = new Vector2(offset_Left, offset_Bottom);
        }

    }
}
