// Stand-in for the engine's CanvasScaler (UnityEngine.UI): keeps its scale settings; the canvas is not rescaled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected float m_ScaleFactor = 1;

        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }
}
