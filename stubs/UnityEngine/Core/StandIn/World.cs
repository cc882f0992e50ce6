// Part of the engine stand-in's runtime (no engine counterpart): the live objects and the lifecycle rules —
// Awake/OnEnable on activation, OnDisable on deactivation, OnDestroy on destruction, pending Starts, Destroy queue.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Keeps static lists of every GameObject, script, pending Start and ScriptableObject, and
    /// drives their messages: activation calls Awake once, then OnEnable, and queues Start, which
    /// RunPendingStarts runs in rounds until no script can start; deactivation calls OnDisable and
    /// stops coroutines. Destroy only queues objects, timed ones by Time.s_Time, and
    /// ProcessDestroyQueue destroys them later, calling OnDestroy only on scripts that had woken;
    /// destroyed objects stay in the lists until CompactLists drops them. Reset empties everything
    /// and restarts instance IDs from 1.
    /// </summary>
    internal static class World
    {
        // True while the stand-in itself creates a component (AddComponent, Instantiate); a component made otherwise is unbound.
        internal static bool s_Binding;
        private static int s_NextInstanceId;

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> s_TimedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly HashSet<(GameObject, Type)> s_Adding = new HashSet<(GameObject, Type)>();

        internal static void InitObject(Object o)
        {
            o.m_InstanceID = ++s_NextInstanceId;
        }

        #region Creation

        internal static Component CreateComponentRaw(Type type, GameObject go)
        {
            bool previous = s_Binding;
            s_Binding = true;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                s_Binding = previous;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Add(mb);
            }
            return c;
        }

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
            go.m_SceneHandle = Scenes.SceneForNewObjects;
            Scenes.RootsOf(go.m_SceneHandle).Add(go.m_Transform);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed)
            {
                Debug.LogError("AddComponent on a destroyed GameObject: " + type.Name);
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type != null ? type.FullName : "null"));
                return null;
            }
            if (type == typeof(Transform))
            {
                return go.m_Transform;
            }
            if (type == typeof(RectTransform))
            {
                return go.m_Transform as RectTransform ?? ReplaceWithRectTransform(go);
            }
            // Two kinds that require each other are added once each, as the engine does.
            s_Adding.Add((go, type));
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && go.GetComponent(required) == null && !s_Adding.Contains((go, required)))
                    {
                        AddComponent(go, required);
                    }
                }
            }
            s_Adding.Remove((go, type));
            Component c = CreateComponentRaw(type, go);
            Serialization.FillDefaults(c);
            if (go.IsLive)
            {
                ActivateComponent(c);
            }
            return c;
        }

        private static RectTransform ReplaceWithRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = (RectTransform)CreateComponentRaw(typeof(RectTransform), go);
            go.m_Components.Remove(rt);
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            List<Transform> siblings = SiblingList(old);
            siblings[siblings.IndexOf(old)] = rt;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children)
            {
                child.m_Parent = rt;
            }
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.LocalPositionValue = old.LocalPositionValue;
            old.m_Destroyed = true;
            return rt;
        }

        internal static ScriptableObject CreateScriptableObjectRaw(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.FillDefaults(so);
            s_ScriptableObjects.Add(so);
            return so;
        }

        internal static void WakeScriptableObject(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            if (!so.m_Destroyed)
            {
                Messages.Call(so, "OnEnable");
            }
        }

        #endregion

        #region Hierarchy

        internal static void Detach(Transform t)
        {
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
            }
            else
            {
                Scenes.RootsOf(t.m_GameObject.m_SceneHandle).Remove(t);
            }
        }

        internal static void Attach(Transform t)
        {
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Add(t);
                SetSceneRecursive(t.m_GameObject, t.m_Parent.m_GameObject.m_SceneHandle);
            }
            else
            {
                Scenes.RootsOf(t.m_GameObject.m_SceneHandle).Add(t);
            }
        }

        internal static void SetSceneRecursive(GameObject go, int handle)
        {
            go.m_SceneHandle = handle;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                SetSceneRecursive(child.m_GameObject, handle);
            }
        }

        internal static List<Transform> SiblingList(Transform t)
        {
            return t.m_Parent != null ? t.m_Parent.m_Children : Scenes.RootsOf(t.m_GameObject.m_SceneHandle);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component c)
            {
                go = c.m_GameObject;
            }
            if (ReferenceEquals(go, null) || go.m_Destroyed)
            {
                return;
            }
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            Scenes.MoveRoot(go, Scenes.DontDestroyOnLoadHandle);
        }

        #endregion

        #region Activation

        internal static void OnLiveStateChanged(GameObject go, bool wasLive)
        {
            bool isLive = go.IsLive;
            if (!wasLive && isLive)
            {
                ActivateHierarchy(go);
            }
            else if (wasLive && !isLive)
            {
                DeactivateHierarchy(go);
            }
        }

        internal static void ActivateHierarchy(GameObject go)
        {
            if (!go.IsLive)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.IsLive)
                {
                    return;
                }
                ActivateComponent(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && ReferenceEquals(child.m_Parent, go.m_Transform))
                {
                    ActivateHierarchy(child.m_GameObject);
                }
            }
        }

        private static void ActivateComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.IsLive)
                {
                    return;
                }
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.Call(mb, "OnEnable");
            }
            QueueStart(mb);
        }

        private static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.m_Started && !mb.m_StartQueued)
            {
                mb.m_StartQueued = true;
                s_PendingStart.Add(mb);
            }
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    if (mb.m_OnEnableCalled)
                    {
                        mb.m_OnEnableCalled = false;
                        Messages.Call(mb, "OnDisable");
                    }
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    DeactivateHierarchy(child.m_GameObject);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_Awoken || !mb.m_GameObject.IsLive)
            {
                return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Messages.Call(mb, "OnEnable");
                QueueStart(mb);
            }
            else if (!mb.m_Enabled && mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        /// <summary>Calls Start on every awake script that is enabled on a live object and has not started yet.</summary>
        internal static void RunPendingStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                List<MonoBehaviour> waiting = new List<MonoBehaviour>();
                bool progressed = false;
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Destroyed)
                    {
                        continue;
                    }
                    if (!mb.m_Enabled || !mb.m_GameObject.IsLive)
                    {
                        waiting.Add(mb);
                        continue;
                    }
                    mb.m_StartQueued = false;
                    mb.m_Started = true;
                    progressed = true;
                    object result = Messages.Call(mb, "Start");
                    if (result is System.Collections.IEnumerator routine)
                    {
                        Coroutines.Start(mb, routine, null);
                    }
                }
                s_PendingStart.InsertRange(0, waiting);
                if (!progressed)
                {
                    return;
                }
            }
        }

        /// <summary>Calls Update, LateUpdate or FixedUpdate on every started, enabled script of a live object.</summary>
        internal static void RunMessage(string message)
        {
            int count = s_Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.IsLive)
                {
                    Messages.Call(mb, message);
                }
            }
        }

        #endregion

        #region Destruction

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            if (t <= 0f)
            {
                if (!s_DestroyQueue.Contains(obj))
                {
                    s_DestroyQueue.Add(obj);
                }
            }
            else
            {
                s_TimedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
            }
        }

        internal static void ProcessDestroyQueue()
        {
            for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_TimedDestroys[i].Value <= Time.s_Time + 1e-9)
                {
                    ScheduleDestroy(s_TimedDestroys[i].Key, 0f);
                    s_TimedDestroys.RemoveAt(i);
                }
            }
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                DestroyNow(s_DestroyQueue[i]);
            }
            s_DestroyQueue.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.IsLive)
                {
                    DeactivateHierarchy(go);
                }
                MarkDestroyed(go);
                Detach(go.m_Transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else if (obj is ScriptableObject so)
            {
                Messages.Call(so, "OnDisable");
                Messages.Call(so, "OnDestroy");
                so.m_Destroyed = true;
                s_ScriptableObjects.Remove(so);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    if (mb.m_Awoken)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                    Coroutines.StopAll(mb);
                    Invokes.Cancel(mb, null);
                }
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                MarkDestroyed(child.m_GameObject);
            }
            go.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Call(mb, "OnDisable");
                }
                if (mb.m_Awoken)
                {
                    Messages.Call(mb, "OnDestroy");
                }
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            c.m_Destroyed = true;
            if (c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
        }

        internal static void CompactLists()
        {
            s_GameObjects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_PendingStart.RemoveAll(mb => mb.m_Destroyed);
        }

        #endregion

        #region Queries

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            int count = s_GameObjects.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (!go.m_Destroyed && go.IsLive)
                {
                    yield return go;
                }
            }
        }

        /// <summary>Objects of a type: components of live objects (or of every object, assets too, when includeAll), GameObjects, ScriptableObjects.</summary>
        internal static IEnumerable<Object> FindObjects(Type type, bool includeAll)
        {
            int count = s_GameObjects.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (go.m_Destroyed || (!includeAll && !go.IsLive))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
            {
                if (!so.m_Destroyed && type.IsInstanceOfType(so))
                {
                    yield return so;
                }
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            string first = name;
            string rest = null;
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                first = name.Substring(0, slash);
                rest = name.Substring(slash + 1);
            }
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.name != first)
                {
                    continue;
                }
                if (rest == null)
                {
                    return go;
                }
                Transform found = go.m_Transform.Find(rest);
                if (found != null && found.m_GameObject.IsLive)
                {
                    return found.m_GameObject;
                }
            }
            return null;
        }

        #endregion

        internal static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
            {
                DestroyNow(so);
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_ScriptableObjects.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_NextInstanceId = 0;
        }
    }
}
