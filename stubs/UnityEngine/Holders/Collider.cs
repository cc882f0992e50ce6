// Stand-in for the engine's colliders (UnityEngine: Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider,
// PhysicMaterial): holders of their shape; bounds come from the transform and the shape, and are the shape the physics
// step (Simulation) and the host's trigger messages use.
using System;

namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Multiply = 1,
        Minimum = 2,
        Maximum = 3
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }

        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        private PhysicMaterial m_SharedMaterial;
        private PhysicMaterial m_Instance;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(true); }
        }

        public PhysicMaterial sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_Instance = null;
            }
        }

        /// <summary>As the engine: the collider's own copy of its shared material, made on first use.</summary>
        public PhysicMaterial material
        {
            get
            {
                if (m_Instance == null)
                {
                    PhysicMaterial copy = new PhysicMaterial((m_SharedMaterial != null ? m_SharedMaterial.name : "Default") + " (Instance)");
                    if (m_SharedMaterial != null)
                    {
                        copy.dynamicFriction = m_SharedMaterial.dynamicFriction;
                        copy.staticFriction = m_SharedMaterial.staticFriction;
                        copy.bounciness = m_SharedMaterial.bounciness;
                        copy.frictionCombine = m_SharedMaterial.frictionCombine;
                        copy.bounceCombine = m_SharedMaterial.bounceCombine;
                    }
                    m_SharedMaterial = copy;
                    m_Instance = copy;
                }
                return m_Instance;
            }
            set
            {
                m_SharedMaterial = value;
                m_Instance = value;
            }
        }

        /// <summary>The world-space box around the collider (a point at the object's position for a plain Collider).</summary>
        public virtual Bounds bounds
        {
            // This ignores enabled and whether the object is active, unlike Unity, which gives
            // empty bounds for a disabled collider or an inactive object.
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>
        /// Every shape but the sphere is answered from its world axis-aligned bounds here, so a
        /// rotated box, a capsule or a mesh gives a point on that box, while Unity works from the
        /// collider's real shape.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        /// <summary>
        /// Box, capsule and mesh colliders are hit on their world axis-aligned bounds, so the
        /// distance and normal can differ from Unity, which tests the ray against the real shape.
        /// The normal here always lies along one world axis.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return IntersectRay(ray.origin, ray.direction, 0f, maxDistance, out hitInfo);
        }

        #region Query shapes (used by Physics)

        /// <summary>
        /// Overlap rests on the same bounds-based closest point. For box, capsule and mesh
        /// colliders it can report true where Unity's physics finds the sphere clear of a rotated
        /// box or past a capsule's rounded ends.
        /// </summary>
        internal virtual bool OverlapsSphere(Vector3 center, float radius)
        {
            return (ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>The ray (inflated by radius for sphere casts) against the collider; misses when the start lies inside.</summary>
        internal virtual bool IntersectRay(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Bounds b = bounds;
            b.Expand(radius * 2f);
            float enter;
            int axis;
            if (!RayBox(origin, direction, b, out enter, out axis) || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = direction[axis] > 0f ? -1f : 1f;
            Vector3 at = origin + direction * enter;
            hit = new RaycastHit(radius > 0f ? ClosestPoint(at) : at, normal, enter, this);
            return true;
        }

        internal static bool RayBox(Vector3 origin, Vector3 direction, Bounds box, out float enter, out int axis)
        {
            enter = float.NegativeInfinity;
            axis = 0;
            float exit = float.PositiveInfinity;
            Vector3 min = box.min;
            Vector3 max = box.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i];
                float t2 = (max[i] - origin[i]) / direction[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Math.Min(exit, t2);
                if (enter > exit)
                {
                    return false;
                }
            }
            return exit >= 0f;
        }

        internal static Bounds OrientedBounds(Vector3 worldCenter, Quaternion rotation, Vector3 halfExtents)
        {
            Vector3 right = rotation * new Vector3(halfExtents.x, 0f, 0f);
            Vector3 up = rotation * new Vector3(0f, halfExtents.y, 0f);
            Vector3 forward = rotation * new Vector3(0f, 0f, halfExtents.z);
            Vector3 extents = new Vector3(
                Math.Abs(right.x) + Math.Abs(up.x) + Math.Abs(forward.x),
                Math.Abs(right.y) + Math.Abs(up.y) + Math.Abs(forward.y),
                Math.Abs(right.z) + Math.Abs(up.z) + Math.Abs(forward.z));
            return new Bounds(worldCenter, extents * 2f);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        #endregion
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                return OrientedBounds(t.TransformPoint(center), t.rotation, Vector3.Scale(Abs(size), Abs(t.lossyScale)) * 0.5f);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = Abs(transform.lossyScale);
                return Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2f)); }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 offset = position - c;
            float r = WorldRadius;
            return offset.sqrMagnitude <= r * r ? position : c + offset.normalized * r;
        }

        internal override bool IntersectRay(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius + radius;
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, direction);
            float q = Vector3.Dot(m, m) - r * r;
            float disc = b * b - q;
            if (q < 0f || disc < 0f)
            {
                return false;
            }
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            Vector3 normal = (origin + direction * t - c).normalized;
            hit = new RaycastHit(c + normal * WorldRadius, normal, t, this);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = Abs(t.lossyScale);
                float axisScale = s[direction];
                float sideScale = Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
                float r = Math.Abs(radius) * sideScale;
                float half = Math.Max(Math.Abs(height) * 0.5f * axisScale, r);
                Vector3 halfExtents = Vector3.one * r;
                halfExtents[direction] = half;
                return OrientedBounds(t.TransformPoint(center), t.rotation, halfExtents);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (sharedMesh == null)
                {
                    return new Bounds(t.position, Vector3.zero);
                }
                Bounds local = sharedMesh.bounds;
                return OrientedBounds(t.TransformPoint(local.center), t.rotation, Vector3.Scale(local.extents, Abs(t.lossyScale)));
            }
        }
    }
}
