/*
 * Stores which ground element a track piece is, and rebuilds the piece's EdgeCollider2D from the
 * vertices of its pb_Object mesh. The components are fetched on first use and cached.
 * GenerateColliderPoints turns the 3D vertices into 2D points, drops consecutive repeats, sorts
 * the rest by x, and assigns them as the edge collider's points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Frantics.Hot
{
    public class HotTrackGround : MonoBehaviour
    {
        /// <summary>
        /// Groups an element type with its render Material and its PhysicsMaterial2D as one
        /// serialized entry.
        /// </summary>
        [Serializable]
        public class GroundMaterial
        {
            public ElementType Element;
            public Material Mat;
            public PhysicsMaterial2D PhysMat;
        }

        [Serializable]
        public enum ElementType
        {
            /// <summary>
            /// NONE is -1, so NORMAL is 0, which is the value a newly added serialized field starts
            /// with.
            /// </summary>
            NONE = -1,
            NORMAL = 0,
            ICE = 1,
            SNOW = 2,
            TRAMPOLINE = 3,
            ASPHALT = 4,
            UPHILL = 5,
        }

        private pb_Object m_PbObject;
        private pb_Object PbObject
        {
            get
            {
                // Unity's == null is also true for a destroyed component, so the cache is fetched
                // again in that case.
                if (m_PbObject == null)
                {
                    m_PbObject = GetComponent<pb_Object>();
                }

                return m_PbObject;
            }
        }

        private EdgeCollider2D m_EdgeColl;
        private EdgeCollider2D EdgeColl
        {
            get
            {
                if (m_EdgeColl == null)
                {
                    m_EdgeColl = GetComponent<EdgeCollider2D>();
                }

                return m_EdgeColl;
            }
        }

        private PolygonCollider2D m_PolygonColl;
        private PolygonCollider2D PolygonColl
        {
            get
            {
                if (m_PolygonColl == null)
                {
                    m_PolygonColl = GetComponent<PolygonCollider2D>();
                }

                return m_PolygonColl;
            }
        }

        [SerializeField]
        private ElementType m_Element;
        public ElementType Element => m_Element;

        public void GenerateColliderPoints()
        {
            // Both components are needed; if either is missing, the collider is left unchanged.
            if (PbObject == null || EdgeColl == null)
                return;

            List<Vector2> points = new List<Vector2>();

            // The sentinel lies far from any real vertex, so the first vertex is always added.
            var previousPoint = -Vector2.one * float.MaxValue;
            foreach (Vector3 v in PbObject.vertices)
            {
                var pnt = (Vector2)v;
                // Only adjacent repeats are skipped. For example, (0,0),(1,1),(0,0) keeps all
                // three points, and after the sort below they become (0,0),(0,0),(1,1). The cast
                // to Vector2 drops z.
                if (pnt == previousPoint) // skip duplicates
                    continue;
                points.Add(pnt);
                previousPoint = pnt;
            }

            // Sorting makes the edge run left to right. OrderBy is stable, so points with the same
            // x keep their vertex order.
            points = points.OrderBy(pnt => pnt.x).ToList();
            EdgeColl.points = points.ToArray();
        }
    }
}
