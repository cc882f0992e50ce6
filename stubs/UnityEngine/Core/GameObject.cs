// Stand-in for the engine's GameObject (UnityEngine): active state, tag, layer, scene, components with the engine's
// lifecycle (Awake/OnEnable on activation, OnDisable on deactivation), static Find and FindGameObjectsWithTag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int m_SceneHandle;
        // A prefab asset (see Engine.CreatePrefab) is in no scene and never runs; its instances do.
        internal bool m_IsPrefabAsset;
        // Set while Instantiate builds a clone, so that nothing runs before all its fields are copied.
        internal bool m_UnderConstruction;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = (Transform)World.CreateComponentRaw(rect ? typeof(RectTransform) : typeof(Transform), this);
            World.RegisterGameObject(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(Transform) && t != typeof(RectTransform))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is accepted here, while Unity allows only layers 0 to 31 and reports an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here, while Unity throws a UnityException when the tag is not
            // defined in the tag manager; Unity's FindGameObjectsWithTag rejects undefined tags
            // the same way, unlike the plain comparison below.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public Scene scene
        {
            get { return new Scene(m_SceneHandle); }
        }

        #region Active state

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active in the hierarchy of a scene (not a prefab asset, not a clone being built, not destroyed): its scripts run.
        internal bool IsLive
        {
            get
            {
                if (m_Destroyed || !activeInHierarchy)
                {
                    return false;
                }
                GameObject root = m_Transform.rootInternal.m_GameObject;
                return !root.m_IsPrefabAsset && !root.m_UnderConstruction;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            World.OnLiveStateChanged(this, wasLive);
        }

        #endregion

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return World.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    Component found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(result, includeInactive);
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    result.Add(t);
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    child.m_GameObject.CollectInChildren(result, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        #endregion

        #region Find

        /// <summary>Finds an active object of the loaded scenes by name, or by a path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            return World.FindGameObject(name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in World.LiveGameObjects())
            {
                if (go.m_Tag == tag)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }

        #endregion
    }
}
