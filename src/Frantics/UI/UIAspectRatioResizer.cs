/*
 * On Awake, and from the context menu, scales this transform uniformly by a curve. The curve is
 * evaluated at the width-to-height ratio of the safe area, which is first capped to the screen
 * size.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class UIAspectRatioResizer : BaseGameObject
    {
        [SerializeField]
        AnimationCurve m_AspectRatioToScale = AnimationCurve.Linear(1.5f, 1.0f, 2, 0.5f);

        protected override void Awake()
        {
            base.Awake();

            UpdateScale();
        }

        [ContextMenu("UpdateScale")]
        void UpdateScale()
        {
            Rect safeArea = Screen.safeArea;
            safeArea.height = Mathf.Min(safeArea.height, Screen.height);
            safeArea.width = Mathf.Min(safeArea.width, Screen.width);

            // For example, a ratio of 1.75 gives a scale of 0.75 on the default curve, which runs
            // from 1.5→1 to 2→0.5.
            float aspectRatio = safeArea.width / safeArea.height;

            cachedTransform.localScale = Vector3.one * m_AspectRatioToScale.Evaluate(aspectRatio);
        }
    }
}
