// Stand-in for the engine's Bounds (UnityEngine): an axis-aligned box (center and extents) with the engine's tests.
using System;
using Newtonsoft.Json;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5F;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2.0F; } set { m_Extents = value * 0.5F; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        /// <summary>
        /// Only the point form of Encapsulate and the float form of Expand exist here, while Unity
        /// also has Encapsulate(Bounds) and Expand(Vector3); Unity's SetMinMax, SqrDistance and
        /// IntersectRay are also absent.
        /// </summary>
        public void Encapsulate(Vector3 point)
        {
            Vector3 mn = min, mx = max;
            Vector3 newMin = new Vector3(Mathf.Min(mn.x, point.x), Mathf.Min(mn.y, point.y), Mathf.Min(mn.z, point.z));
            Vector3 newMax = new Vector3(Mathf.Max(mx.x, point.x), Mathf.Max(mx.y, point.y), Mathf.Max(mx.z, point.z));
            m_Extents = (newMax - newMin) * 0.5F;
            m_Center = newMin + m_Extents;
        }

        public void Expand(float amount)
        {
            amount *= .5f;
            m_Extents += new Vector3(amount, amount, amount);
        }

        public bool Contains(Vector3 point)
        {
            Vector3 mn = min, mx = max;
            return point.x >= mn.x && point.x <= mx.x && point.y >= mn.y && point.y <= mx.y && point.z >= mn.z && point.z <= mx.z;
        }

        public bool Intersects(Bounds bounds)
        {
            return (min.x <= bounds.max.x) && (max.x >= bounds.min.x) &&
                (min.y <= bounds.max.y) && (max.y >= bounds.min.y) &&
                (min.z <= bounds.max.z) && (max.z >= bounds.min.z);
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 mn = min, mx = max;
            return new Vector3(Mathf.Clamp(point.x, mn.x, mx.x), Mathf.Clamp(point.y, mn.y, mx.y), Mathf.Clamp(point.z, mn.z, mx.z));
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        public override bool Equals(object other) { return other is Bounds b && Equals(b); }
        public bool Equals(Bounds other) { return center.Equals(other.center) && extents.Equals(other.extents); }
        public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center.ToString("F2"), m_Extents.ToString("F2"));
        }
    }
}
