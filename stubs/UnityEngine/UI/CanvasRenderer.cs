// Stand-in for the engine's CanvasRenderer (UnityEngine): keeps the alpha and colour a Graphic's cross-fades set; nothing is drawn.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        private float m_Alpha = 1f;

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        public void Clear()
        {
        }
    }
}
