// The engine stand-in's driver (no engine counterpart): the small API with which the host program and the tests do
// the engine's part — step frames, register scene builders, make prefabs, send the engine's messages, reset.
//
//   Engine.RegisterScene("Cust_server", () => { ...create the scene's objects... });
//   SceneManager.LoadScene("Cust_server");   // carried out at the start of the next Step
//   Engine.Step();                           // one frame
//   Engine.RunSeconds(5f);                   // frames until 5 s of unscaled time passed (or Application.Quit)
//
// A frame (Step): queued scene loads/unloads; time advances by FrameStep (scaled by Time.timeScale); pending Starts;
// FixedUpdate as many times as the engine would for the elapsed time (FixedStep each), each followed by the coroutines
// waiting for WaitForFixedUpdate; pending Starts again; Update; coroutines (null, WaitForSeconds, WaitUntil/While,
// AsyncOperation...) and Invoke timers; LateUpdate; WaitForEndOfFrame coroutines; then the Destroy queue.
//
// Prefabs: a prefab asset is a GameObject in no scene that never runs (no Awake/Update); Instantiate gives live copies.
// Make one with CreatePrefab(name, components...) and add children under its transform, or build a root object inactive
// (so nothing of it runs) and pass it to MakePrefab. An inactive template used directly would give inactive copies.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        private const float DefaultFrameStep = 1f / 30f;
        private const float DefaultFixedStep = 0.02f;

        /// <summary>Seconds of unscaled time per frame (default 1/30).</summary>
        public static float FrameStep { get; set; } = DefaultFrameStep;

        /// <summary>Seconds per FixedUpdate (Time.fixedDeltaTime, default 0.02).</summary>
        public static float FixedStep
        {
            get { return Time.s_FixedDeltaTime; }
            set { Time.s_FixedDeltaTime = value; }
        }

        /// <summary>Set by Application.Quit: the host's loop should stop.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>The folder whose "<path>.json" files Resources.Load reads. Default: the first "src/Resources" found
        /// upward from the program's folder or the current directory.</summary>
        public static string ResourcesRoot
        {
            get { return ResourceFiles.Root; }
            set { ResourceFiles.Root = value; }
        }

        /// <summary>Application.persistentDataPath (PlayerPrefs are saved there). Default: a folder of this process under the system temp folder.</summary>
        public static string PersistentDataPath
        {
            get { return Application.s_PersistentDataPath; }
            set { Application.s_PersistentDataPath = value; }
        }

        /// <summary>Application.platform (default LinuxPlayer); isMobilePlatform follows from it.</summary>
        public static RuntimePlatform Platform
        {
            get { return Application.s_Platform; }
            set { Application.s_Platform = value; }
        }

        /// <summary>Raised by Reset, after the stand-in's own state is cleared: other stand-ins reset their statics here.</summary>
        public static event Action Resetting;

        /// <summary>Registers the builder of a scene: an action that creates the scene's objects when the game loads it.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Scenes.Register(name, build);
        }

        /// <summary>Makes Resources.Load(path) (and asset references written as that path) give this object.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            ResourceFiles.Register(path, asset);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Scenes.ProcessPending();

            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = FrameStep;
            Time.s_UnscaledTime += FrameStep;
            Time.s_DeltaTime = FrameStep * Time.s_TimeScale;
            Time.s_Time += Time.s_DeltaTime;

            World.RunPendingStarts();

            while (Time.s_FixedDeltaTime > 0f && Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-6)
            {
                Time.s_FixedTime += Time.s_FixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    World.RunMessage("FixedUpdate");
                    Coroutines.Resume(Coroutines.WaitKind.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }

            World.RunPendingStarts();
            World.RunMessage("Update");
            Coroutines.Resume(Coroutines.WaitKind.NextFrame);
            Invokes.Run();
            World.RunMessage("LateUpdate");
            Coroutines.Resume(Coroutines.WaitKind.EndOfFrame);
            World.ProcessDestroyQueue();
            World.CompactLists();
        }

        /// <summary>Runs frames until the given unscaled seconds have passed or Application.Quit was called.</summary>
        public static void RunSeconds(float seconds)
        {
            double end = Time.s_UnscaledTime + seconds - 1e-6;
            while (Time.s_UnscaledTime < end && !QuitRequested)
            {
                Step();
            }
        }

        /// <summary>Makes a prefab asset: in no scene, never run; add its components and children, then Instantiate it.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            ToAsset(go);
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        /// <summary>Turns a root object (best built inactive, so that nothing of it ran) into an active prefab asset.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            if (root.transform.parent != null)
            {
                throw new ArgumentException("Only a root object can become a prefab: " + root.name);
            }
            if (root.IsLive)
            {
                Debug.LogWarning("MakePrefab: '" + root.name + "' was active in a scene, its scripts already ran.");
                World.DeactivateHierarchy(root);
            }
            ToAsset(root);
            root.m_ActiveSelf = true;
            return root;
        }

        private static void ToAsset(GameObject go)
        {
            go.m_IsPrefabAsset = true;
            Scenes.MoveRoot(go, 0);
        }

        /// <summary>Calls a message (e.g. "OnTriggerEnter" with a Collider) on every script of the object, as the engine's
        /// SendMessage: the method may take the arguments or none.</summary>
        public static void SendMessage(GameObject target, string methodName, params object[] args)
        {
            foreach (Component c in target.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Messages.Send(mb, methodName, args);
                }
            }
        }

        /// <summary>Destroys every object, clears the scene builders, resources cache and PlayerPrefs held in memory, and
        /// resets Time, Engine settings and the scene list, so that a test can start again in the same process.
        /// ResourcesRoot, PersistentDataPath and Platform are kept.</summary>
        public static void Reset()
        {
            World.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            Scenes.Reset();
            SceneManager.ClearEvents();
            ResourceFiles.ClearCache();
            PlayerPrefs.ResetMemory();
            Application.ResetState();
            Time.Reset();
            FrameStep = DefaultFrameStep;
            FixedStep = DefaultFixedStep;
            QuitRequested = false;
            if (Resetting != null)
            {
                Resetting();
            }
        }
    }
}
