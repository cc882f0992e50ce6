// Stand-in for the engine's Canvas and RenderMode (UnityEngine): a holder that keeps what is set; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>
    /// This class is not sealed, so unlike the engine's sealed Canvas it can be subclassed.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField]
        private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private float m_PlaneDistance = 100f;

        [SerializeField]
        private float m_ScaleFactor = 1f;

        [SerializeField]
        private bool m_OverrideSorting;

        [SerializeField]
        private int m_SortingOrder;

        [SerializeField]
        private string m_SortingLayerName = "Default";

        [SerializeField]
        private int m_TargetDisplay;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; }
        }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int targetDisplay
        {
            get { return m_TargetDisplay; }
            set { m_TargetDisplay = value; }
        }

        /// <summary>Layouts are not computed by the stand-in, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }
}
