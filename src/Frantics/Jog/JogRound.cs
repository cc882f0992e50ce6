/*
 * Holds a round's lane manager, finish line and elevations, and reports the finish line position
 * or null when there is none. GetHeightAtLocation returns the highest elevation height at a
 * position, floored to a whole number and never below 0.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogRound : BaseGameObject, IJogSceneContextInjector
    {
        public JogSceneContext JogSceneContext { get; set; }

        public JogLaneManager m_LaneManager;
        public GameObject m_Finishline;

        public JogElevation[] m_Elevations;

        public Vector3? FinishLinePosition
        {
            get
            {
                if (m_Finishline != null)
                {
                    return m_Finishline.transform.position;
                }
                return null;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public float GetHeightAtLocation(int lane, Vector3 position)
        {
            float h = 0;
            if (m_Elevations != null)
            {
                for (var i = 0; i < m_Elevations.Length; i++)
                {
                    var e = m_Elevations[i].GetComponent<JogElevation>();

                    // Each height is floored, so 2.7 counts as 2. With no elevations the result is
                    // 0.
                    var height = Mathf.FloorToInt(e.GetHeightAt(position));
                    if (height > h)
                    {
                        h = height;
                    }
                }
            }

            return h;
        }
    }
}
