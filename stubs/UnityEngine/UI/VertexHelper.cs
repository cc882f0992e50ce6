// Stand-in for the engine's VertexHelper (UnityEngine.UI): a list of UI vertices and triangle indices, with the stream conversions.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public VertexHelper()
        {
        }

        public int currentVertCount
        {
            get { return m_Vertices.Count; }
        }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Vertices[i] = vertex;
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            m_Vertices.Add(v);
        }

        public void AddVert(UIVertex v)
        {
            m_Vertices.Add(v);
        }

        /// <summary>Fills stream with one vertex per index, i.e. the triangle list (shared corners repeat).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null)
            {
                return;
            }

            stream.Clear();
            foreach (int index in m_Indices)
            {
                stream.Add(m_Vertices[index]);
            }
        }
    }
}
