/*
 * Attaches this object to one vertex of a skinned mesh sampled by SkinnedMeshComputer, so a part
 * follows the deforming surface. Initialize can pick the vertex by raycasting the mesh collider
 * along FindDirection, then registers that vertex with the computer. UpdateTransforms reads the
 * vertex position and normal back and sinks the object InsideOffset along the normal. When
 * ChangeNormal is set, it also faces the object along the normal.
 */
using GalvoNor;
using LansaRex;
using UnityEngine;

namespace Frantics.Avatars
{
    public class AvatarPartPlacer : BaseGameObject, ITransformCustomizable
    {
        public SkinnedMeshComputer MeshComputer;

        [SerializeField]
        private int m_VertexIndex;

        public bool ChangeNormal = false;
        public bool FindVertexIndex = false;
        public Vector3 FindDirection = Vector3.zero;

        Vector3 m_NormalForOffset = Vector3.zero;
        Vector3 m_RightForOffset = Vector3.zero;
        Vector3 m_UpForOffset = Vector3.zero;
        public float InsideOffset = 0.1f; // How far below the surface the object should be positioned.
        public Vector2 Offset;
        
        public int UpdateOrder { get { return 30; } }
        public bool IsActiveAndEnabled { get { return isActiveAndEnabled; } }

        public void Initialize()
        {
            if (FindVertexIndex && FindDirection != Vector3.zero) m_VertexIndex = TryFindVertexIndex();
            MeshComputer.RegisterForPositionUpdate(m_VertexIndex);
        }

        int TryFindVertexIndex()
        {
            GameObject go = MeshComputer.GetMeshColliderObject();
            MeshCollider col = go.GetComponent<MeshCollider>();
            Mesh mesh = col.sharedMesh;

            Vector3 finalCenter = go.transform.position + mesh.bounds.center;

            m_NormalForOffset = (finalCenter - cachedTransform.position).normalized;
            m_RightForOffset = Vector3.Cross(m_NormalForOffset, Vector3.up);
            m_UpForOffset = Vector3.Cross(m_RightForOffset, m_NormalForOffset);

            Vector3 dir = cachedTransform.TransformDirection(FindDirection);
            // The ray starts 10 units behind the object along the search direction, so it begins
            // outside the mesh. It is then shifted by Offset in a frame built from the direction
            // toward the mesh bounds centre.
            Vector3 outside = cachedTransform.position - dir * 10.0f;
            outside += m_RightForOffset * Offset.x;
            outside += m_UpForOffset * Offset.y;

            Ray ray = new Ray(outside, dir);
            RaycastHit hit;

            // Falls back to vertex 0 when the ray misses the collider.
            int vertIndex = 0;
            if (col.Raycast(ray, out hit, 1000f))
            {
                float closestDistance = float.MaxValue;

                // Each corner is moved into world space before it is compared with the hit point.
                for (int i = 0; i < 3; ++i)
                {
                    // Checks the three corners of the hit triangle and keeps the one nearest the
                    // hit point. For example, squared distances of 0.04, 0.01 and 0.09 pick the
                    // second corner.
                    int index = mesh.triangles[(hit.triangleIndex * 3) + i];
                    Vector3 vertex = go.transform.TransformPoint(mesh.vertices[index]);
                    float distance = (vertex - hit.point).sqrMagnitude;
                    if (distance < closestDistance)
                    {
                        vertIndex = index;
                        closestDistance = distance;
                    }
                }
            }

            return vertIndex;
        }

        public void UpdateTransforms()
        {
            if (MeshComputer != null)
            {
                Vector3 normal = cachedGameObject.transform.forward;
                normal = MeshComputer.NormalOfVertex(m_VertexIndex);

                if (ChangeNormal)
                {
                    // A zero normal gives no direction to face, so the assignment is skipped and
                    // the previous facing is kept.
                    if (normal != Vector3.zero)
                    {
                        cachedGameObject.transform.forward = normal;
                    }
                }

                // With InsideOffset 0.1, a normal of (0,0,1) and a vertex at (1,2,3), the object
                // lands at (1,2,2.9), just below the surface.
                cachedGameObject.transform.position = MeshComputer.PositionOfVertex(m_VertexIndex) - normal * InsideOffset;
            }
        }
    }
}
