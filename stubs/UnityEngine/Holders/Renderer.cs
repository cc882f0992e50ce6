// Stand-in for the engine's renderers (UnityEngine: Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer,
// TrailRenderer, SpriteRenderer, MeshFilter; UnityEngine.Rendering.ShadowCastingMode): holders that keep what is set
// and draw nothing. `material(s)` hands out the renderer's own copies of the shared materials, as the engine does.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        // A renderer from the scene holds one material; the copies made for `material(s)` are remembered per slot.
        private Material[] m_Materials = { new Material("Default-Material") };
        private bool[] m_Owned = { false };
        private MaterialPropertyBlock m_PropertyBlock;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>No camera renders here: a renderer counts as visible while it is enabled on an active object.</summary>
        public bool isVisible
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The world box: the object's position with no size unless the kind of renderer knows its shape.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        #region Materials

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                    m_Owned = new bool[1];
                }
                m_Materials[0] = value;
                m_Owned[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Owned = new bool[m_Materials.Length];
            }
        }

        private Material Own(int index)
        {
            if (!m_Owned[index] && m_Materials[index] != null)
            {
                Material copy = new Material(m_Materials[index]);
                copy.name = m_Materials[index].name + " (Instance)";
                m_Materials[index] = copy;
                m_Owned[index] = true;
            }
            return m_Materials[index];
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set
            {
                sharedMaterial = value;
                m_Owned[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Own(i);
                }
                return result;
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Owned.Length; i++)
                {
                    m_Owned[i] = true;
                }
            }
        }

        #endregion

        #region Property block

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_PropertyBlock = properties != null ? properties.Copy() : null;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_PropertyBlock != null)
            {
                dest.CopyFrom(m_PropertyBlock);
            }
        }

        #endregion
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return base.bounds;
                }
                Bounds local = filter.sharedMesh.bounds;
                return Collider.OrientedBounds(transform.TransformPoint(local.center), transform.rotation,
                    Vector3.Scale(local.extents, Collider.Abs(transform.lossyScale)));
            }
        }
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] m_Bones = new Transform[0];
        private Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public SkinQuality quality { get; set; }
        /// <summary>
        /// localBounds is only stored: bounds stays the base zero-size box at the object's
        /// position, while Unity derives a SkinnedMeshRenderer's bounds from its localBounds.
        /// </summary>
        public Bounds localBounds { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value != null ? (Transform[])value.Clone() : new Transform[0]; }
        }

        /// <summary>Nothing deforms here: the bake is a copy of the shared mesh.</summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh != null)
            {
                mesh.CopyFrom(sharedMesh);
            }
        }

        public float GetBlendShapeWeight(int index)
        {
            float weight;
            return m_BlendShapeWeights.TryGetValue(index, out weight) ? weight : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            m_BlendShapeWeights[index] = value;
        }
    }

    /// <summary>
    /// bounds is not overridden, so a line reports a zero-size box at the object's position;
    /// Unity's LineRenderer bounds enclose its positions.
    /// </summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, n);
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool emitting { get; set; } = true;

        /// <summary>No trail points are recorded here, so there is nothing to remove.</summary>
        public void Clear()
        {
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Vector2 m_Size = Vector2.one;

        public Color color { get; set; } = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null)
                {
                    m_Size = value.bounds.size;
                }
            }
        }

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Collider.Abs(transform.lossyScale);
                // The box is centred on the object's position and ignores the sprite's pivot
                // offset and the object's rotation. Unity's SpriteRenderer bounds follow the
                // sprite's own bounds through the transform, so a sprite with a corner pivot is
                // off-centre there.
                return new Bounds(transform.position, new Vector3(m_Size.x * s.x, m_Size.y * s.y, 0f));
            }
        }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Owned;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Owned = false;
            }
        }

        /// <summary>As the engine: the filter's own copy of its shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Owned)
                {
                    Mesh copy = new Mesh();
                    if (m_Mesh != null)
                    {
                        copy.CopyFrom(m_Mesh);
                        copy.name = m_Mesh.name + " Instance";
                    }
                    m_Mesh = copy;
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_Owned = true;
            }
        }
    }
}
