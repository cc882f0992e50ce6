// Stand-in for the engine's Material, Shader and MaterialPropertyBlock (UnityEngine): dictionary-backed holders of
// property values by property id (Shader.PropertyToID gives each name a stable id); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

        private Shader()
        {
        }

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>Ids are handed out in the order names are first seen, so they are stable within a run.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        /// <summary>Every shader name is known: one Shader object per name.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Unity returns null for a name that has no shader, but this stub makes and caches a
            // new Shader for any name, so a null check after Find never passes here.
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_Globals[PropertyToID(name)] = value;
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            s_Globals[nameID] = value;
        }
    }

    public class Material : Object
    {
        private Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        // For the stand-in's readers (Resources).
        private Material()
        {
        }

        internal Material(string name)
        {
            this.name = name;
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of the source's shader, properties, keywords and name.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties = new Dictionary<int, object>(mat.m_Properties);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
            m_RenderQueue = mat.m_RenderQueue;
        }

        #region Properties

        private T Get<T>(int id, T fallback)
        {
            object value;
            return m_Properties.TryGetValue(id, out value) && value is T t ? t : fallback;
        }

        /// <summary>True for the properties this material holds a value for.</summary>
        public bool HasProperty(string name) { return m_Properties.ContainsKey(Shader.PropertyToID(name)); }
        /// <summary>
        /// Unity answers HasProperty from the shader's property list, so a shader property that was
        /// never set is true there, but here it is false until some Set call stores a value on this
        /// material.
        /// </summary>
        public bool HasProperty(int nameID) { return m_Properties.ContainsKey(nameID); }

        public void SetColor(string name, Color value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
        /// <summary>
        /// A property that was never set gives default(Color), all zeros, here; in Unity a material
        /// starts with its shader's default values.
        /// </summary>
        public Color GetColor(string name) { return Get(Shader.PropertyToID(name), default(Color)); }
        public Color GetColor(int nameID) { return Get(nameID, default(Color)); }

        public void SetFloat(string name, float value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID)
        {
            object value;
            return m_Properties.TryGetValue(nameID, out value) && value is float f ? f : 0f;
        }

        /// <summary>Integers are kept as floats, as the engine does.</summary>
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetVector(string name, Vector4 value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Properties[nameID] = value; }
        public Vector4 GetVector(string name) { return Get(Shader.PropertyToID(name), Vector4.zero); }
        public Vector4 GetVector(int nameID) { return Get(nameID, Vector4.zero); }

        public void SetTexture(string name, Texture value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Properties[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

        // Offset and scale of a texture property live under "<name>_ST" as (scale.x, scale.y, offset.x, offset.y).
        private Vector4 GetST(string name)
        {
            return Get(Shader.PropertyToID(name + "_ST"), new Vector4(1f, 1f, 0f, 0f));
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            Vector4 st = GetST(name);
            m_Properties[Shader.PropertyToID(name + "_ST")] = new Vector4(st.x, st.y, value.x, value.y);
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector4 st = GetST(name);
            return new Vector2(st.z, st.w);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        #endregion

        #region Keywords

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        #endregion

        /// <summary>No graphics device: the pass is "set" and nothing happens.</summary>
        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private Dictionary<int, object> m_Properties = new Dictionary<int, object>();

        internal MaterialPropertyBlock Copy()
        {
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            copy.CopyFrom(this);
            return copy;
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            foreach (KeyValuePair<int, object> pair in other.m_Properties)
            {
                m_Properties[pair.Key] = pair.Value;
            }
        }

        public void Clear()
        {
            m_Properties.Clear();
        }

        private T Get<T>(int id, T fallback)
        {
            object value;
            return m_Properties.TryGetValue(id, out value) && value is T t ? t : fallback;
        }

        public void SetColor(string name, Color value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
        public Color GetColor(string name) { return Get(Shader.PropertyToID(name), default(Color)); }
        public Color GetColor(int nameID) { return Get(nameID, default(Color)); }

        public void SetFloat(string name, float value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }

        public void SetVector(string name, Vector4 value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_Properties[nameID] = value; }
        public Vector4 GetVector(string name) { return Get(Shader.PropertyToID(name), Vector4.zero); }
        public Vector4 GetVector(int nameID) { return Get(nameID, Vector4.zero); }

        public void SetTexture(string name, Texture value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { m_Properties[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
    }
}
