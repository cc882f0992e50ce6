// Stand-in for the engine's Light, Projector and LODGroup (UnityEngine): holders of their settings; nothing is lit,
// projected or culled.
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public float aspectRatio { get; set; } = 1f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
    }

    public class LODGroup : Component
    {
        private bool m_Enabled = true;
        private int m_ForcedLOD = -1;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>Keeps the forced level (-1 lets the group choose again).</summary>
        public void ForceLOD(int index)
        {
            // The index is only stored and nothing reads it, unlike Unity, where the group then
            // draws just that level's renderers.
            m_ForcedLOD = index;
        }
    }
}
