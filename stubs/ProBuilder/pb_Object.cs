// Stand-in for ProBuilder's pb_Object (global namespace): the editable mesh component; a holder of its vertex
// positions (local space), as the scene would hold them.
using UnityEngine;

public class pb_Object : MonoBehaviour
{
    [SerializeField]
    Vector3[] m_Vertices = new Vector3[0];

    /// <summary>Vertex positions of the mesh, in the object's local space.</summary>
    public Vector3[] vertices
    {
        get { return m_Vertices; }
        set { m_Vertices = value ?? new Vector3[0]; }
    }
}
