// Part of the engine stand-in's runtime (no engine counterpart): the loaded scenes, their root objects, the host's scene
// builders, and the scene loads/unloads queued by SceneManager (carried out at the start of the next frame).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static class Scenes
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool IsLoaded;
        }

        private sealed class PendingOperation
        {
            public bool Unload;
            public string Name;
            public LoadSceneMode Mode;
            public int Handle;
            public AsyncOperation Operation;
        }

        internal const int DontDestroyOnLoadHandle = 1;
        private const int FirstSceneHandle = 2;

        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly Dictionary<int, List<Transform>> s_Roots = new Dictionary<int, List<Transform>>();
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<string> s_BuildOrder = new List<string>();
        private static readonly List<PendingOperation> s_Pending = new List<PendingOperation>();
        private static int s_NextHandle;
        private static int s_BuildingHandle;

        internal static int ActiveHandle;

        static Scenes()
        {
            Reset();
        }

        /// <summary>The scene a new GameObject goes into: the scene being built, else the active scene.</summary>
        internal static int SceneForNewObjects
        {
            get { return s_BuildingHandle != 0 ? s_BuildingHandle : ActiveHandle; }
        }

        internal static SceneData Get(int handle)
        {
            SceneData data;
            return s_Scenes.TryGetValue(handle, out data) ? data : null;
        }

        internal static List<SceneData> LoadedScenes()
        {
            return s_Loaded;
        }

        internal static List<Transform> RootsOf(int handle)
        {
            List<Transform> roots;
            if (!s_Roots.TryGetValue(handle, out roots))
            {
                roots = new List<Transform>();
                s_Roots[handle] = roots;
            }
            return roots;
        }

        internal static void MoveRoot(GameObject go, int handle)
        {
            RootsOf(go.m_SceneHandle).Remove(go.m_Transform);
            World.SetSceneRecursive(go, handle);
            RootsOf(handle).Add(go.m_Transform);
        }

        internal static void Register(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name))
            {
                s_BuildOrder.Add(name);
            }
            s_Builders[name] = build;
        }

        #region Loading

        internal static bool QueueLoad(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            if (name == null || !s_Builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            s_Pending.Add(new PendingOperation { Name = name, Mode = mode, Operation = operation });
            return true;
        }

        internal static void QueueUnload(int handle, AsyncOperation operation)
        {
            s_Pending.Add(new PendingOperation { Unload = true, Handle = handle, Operation = operation });
        }

        /// <summary>Carries out the queued loads and unloads (those queued meanwhile wait for the next frame).</summary>
        internal static void ProcessPending()
        {
            PendingOperation[] batch = s_Pending.ToArray();
            int done = 0;
            foreach (PendingOperation op in batch)
            {
                if (!op.Unload && !op.Operation.allowSceneActivation)
                {
                    // The engine holds a load at 90% until activation is allowed, and the loads queued after it.
                    op.Operation.progress = 0.9f;
                    break;
                }
                done++;
                if (op.Unload)
                {
                    Unload(op.Handle);
                }
                else
                {
                    Load(op.Name, op.Mode);
                }
                op.Operation.Complete();
            }
            s_Pending.RemoveRange(0, done);
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    Unload(old.Handle);
                }
            }
            // The build index is the scene's place in the order in which its builder was first
            // registered, and registering the same name again keeps that place. The engine instead
            // takes the build index from the scenes listed in its build settings. Here the first
            // scene registered gets 0.
            SceneData data = new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = s_BuildOrder.IndexOf(name) };
            s_Scenes[data.Handle] = data;
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                ActiveHandle = data.Handle;
            }
            int previousBuilding = s_BuildingHandle;
            s_BuildingHandle = data.Handle;
            try
            {
                s_Builders[name]();
            }
            finally
            {
                s_BuildingHandle = previousBuilding;
            }
            data.IsLoaded = true;
            SceneManager.RaiseSceneLoaded(new Scene(data.Handle), mode);
        }

        private static void Unload(int handle)
        {
            SceneData data = Get(handle);
            if (data == null || !data.IsLoaded)
            {
                return;
            }
            foreach (Transform root in RootsOf(handle).ToArray())
            {
                World.DestroyNow(root.gameObject);
            }
            data.IsLoaded = false;
            s_Loaded.Remove(data);
            s_Roots.Remove(handle);
            if (ActiveHandle == handle && s_Loaded.Count > 0)
            {
                ActiveHandle = s_Loaded[0].Handle;
            }
            SceneManager.RaiseSceneUnloaded(new Scene(handle));
        }

        #endregion

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_Roots.Clear();
            s_Builders.Clear();
            s_BuildOrder.Clear();
            s_Pending.Clear();
            s_BuildingHandle = 0;
            s_Scenes[DontDestroyOnLoadHandle] = new SceneData { Handle = DontDestroyOnLoadHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };
            // The scene that is active before the host loads any: an unsaved scene with an empty name.
            SceneData first = new SceneData { Handle = FirstSceneHandle, Name = "", BuildIndex = -1, IsLoaded = true };
            s_Scenes[first.Handle] = first;
            s_Loaded.Add(first);
            ActiveHandle = first.Handle;
            s_NextHandle = FirstSceneHandle + 1;
        }
    }
}
