/*
 * Draws a two-point world-space line from this object's current position to the fixed point (20,
 * 20, 0). Awake sets both ends once, and Update only moves the start point, so the far end never
 * changes.
 */
using UnityEngine;
using Frantics;

namespace Frantics.Ice
{
    public class IceLineRendererController : GalvoNor.BaseGameObject
    {
        private LineRenderer m_LineRenderer;
        private Vector3[] m_Positions;

        protected override void Awake()
        {
            base.Awake();
            m_LineRenderer = this.GetComponent<LineRenderer>();
            // Without a LineRenderer on this object, both the Awake setup and Update do nothing.
            if (m_LineRenderer != null)
            {
                m_LineRenderer.useWorldSpace = true;
                m_Positions = new Vector3[2];
                m_Positions[0] = cachedTransform.position;
                m_Positions[1] = new Vector3(20.0f, 20.0f, 0.0f);
                m_LineRenderer.SetPositions(m_Positions);
            }
        }

        private void Update()
        {
            if (m_LineRenderer != null)
            {
                m_Positions[0] = cachedTransform.position;
                m_LineRenderer.SetPositions(m_Positions);
            }
        }
    }
}
