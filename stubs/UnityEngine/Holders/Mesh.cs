// Stand-in for the engine's Mesh and BoneWeight (UnityEngine): a holder of the mesh arrays (each read and write is a
// copy, as in the engine); bounds and normals are really recalculated from the vertices and triangles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Color[] m_Colors = new Color[0];
        private int[] m_Triangles = new int[0];
        private Vector2[][] m_UVs = new Vector2[8][];
        private Matrix4x4[] m_BindPoses = new Matrix4x4[0];
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        private static T[] Copy<T>(T[] source)
        {
            return source != null ? (T[])source.Clone() : new T[0];
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        /// <summary>Setting the vertices recalculates the bounds, as the engine does.</summary>
        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set
            {
                m_Vertices = Copy(value);
                RecalculateBounds();
            }
        }

        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        /// <summary>
        /// Unity rejects triangle indices that point past the vertex array. This setter stores them
        /// unchecked, and RecalculateNormals then throws on such an index.
        /// </summary>
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
        public Vector2[] uv { get { return GetUVChannel(0); } set { m_UVs[0] = Copy(value); } }
        public Vector2[] uv2 { get { return GetUVChannel(1); } set { m_UVs[1] = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_BindPoses); } set { m_BindPoses = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        private Vector2[] GetUVChannel(int channel)
        {
            return Copy(m_UVs[channel]);
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            m_UVs[channel] = uvs != null ? uvs.ToArray() : new Vector2[0];
        }

        public void SetUVs(int channel, Vector2[] uvs)
        {
            m_UVs[channel] = Copy(uvs);
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // The submesh argument is ignored, and this overload and the List one both replace the
            // single triangle list; Unity sets only the given submesh's triangles.
            m_Triangles = Copy(triangles);
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            m_Triangles = triangles.ToArray();
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
            m_UVs = new Vector2[8][];
            m_BoneWeights = new BoneWeight[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                b.Encapsulate(m_Vertices[i]);
            }
            m_Bounds = b;
        }

        /// <summary>Each vertex normal is the normalized sum of its triangles' face normals.</summary>
        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += face;
                normals[b] += face;
                normals[c] += face;
            }
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = normals[i].normalized;
            }
            m_Normals = normals;
        }

        internal void CopyFrom(Mesh source)
        {
            m_Vertices = Copy(source.m_Vertices);
            m_Normals = Copy(source.m_Normals);
            m_Tangents = Copy(source.m_Tangents);
            m_Colors = Copy(source.m_Colors);
            m_Triangles = Copy(source.m_Triangles);
            m_UVs = new Vector2[8][];
            for (int i = 0; i < m_UVs.Length; i++)
            {
                m_UVs[i] = source.m_UVs[i] != null ? (Vector2[])source.m_UVs[i].Clone() : null;
            }
            m_BindPoses = Copy(source.m_BindPoses);
            m_BoneWeights = Copy(source.m_BoneWeights);
            m_Bounds = source.m_Bounds;
        }
    }
}
