// The engine stand-in's driver (no engine counterpart): the small API with which the host program and the tests do
// the engine's part — step frames, register scene builders, make prefabs, send the engine's messages, reset.
//
//   Engine.RegisterScene("Cust_server", () => { ...create the scene's objects... });
//   SceneManager.LoadScene("Cust_server");   // carried out at the start of the next Step
//   Engine.Step();                           // one frame
//   Engine.RunSeconds(5f);                   // frames until 5 s of unscaled time passed (or Application.Quit)
//
// A frame (Step): queued scene loads/unloads; time advances by FrameStep (scaled by Time.timeScale); pending Starts;
// FixedUpdate as many times as the engine would for the elapsed time (Time.fixedDeltaTime each), each followed by the physics
// step (Simulation.Step), the host's trigger and collision messages (AfterPhysicsStep) and the coroutines waiting for
// WaitForFixedUpdate; pending Starts again; Update; animation events; coroutines (null, WaitForSeconds, WaitUntil/While,
// AsyncOperation...) and Invoke timers; LateUpdate; the UI's rebuild (GraphicsRebuilt); WaitForEndOfFrame coroutines; then the
// Destroy queue.
//
// Prefabs: a prefab asset is a GameObject in no scene that never runs (no Awake/Update); Instantiate gives live copies.
// Make one with CreatePrefab(name, components...) and add children under its transform. An inactive template used
// directly would give inactive copies.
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

        /// <summary>Set by Application.Quit: the host's loop should stop.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Raised by Reset, after the stand-in's own state is cleared: other stand-ins reset their statics here.</summary>
        public static event Action Resetting;

        /// <summary>Called after each physics step: the host raises the engine's trigger and collision messages there.</summary>
        public static Action AfterPhysicsStep { get; set; }

        /// <summary>
        /// Called each frame after LateUpdate with the UI graphics made dirty in the frame, which the engine rebuilds before
        /// it draws: the host's screen shows their texts there.
        /// </summary>
        public static Action<UI.Graphic[]> GraphicsRebuilt { get; set; }
        /// <summary>The program's data folder (Application.persistentDataPath, where PlayerPrefs are saved): one per process unless set.</summary>
        public static string PersistentDataPath
        {
            get { return Application.s_PersistentDataPath; }
            set { Application.s_PersistentDataPath = value; }
        }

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

        /// <summary>The host's hand presses a pad button (by the name the game reads it with): Input.GetKeyDown sees it during the next frame.</summary>
        public static void PressKey(string name)
        {
            Input.Press(name);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Scenes.ProcessPending();
            Input.BeginFrame();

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
                    Simulation.Step(Time.s_FixedDeltaTime);
                    if (AfterPhysicsStep != null)
                    {
                        AfterPhysicsStep();
                    }
                    Coroutines.Resume(Coroutines.WaitKind.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }

            World.RunPendingStarts();
            World.RunMessage("Update");
            Animator.CallEvents();
            Coroutines.Resume(Coroutines.WaitKind.NextFrame);
            Invokes.Run();
            World.RunMessage("LateUpdate");
            UI.Graphic[] rebuilt = UI.Graphic.TakeDirty();
            if (GraphicsRebuilt != null)
            {
                GraphicsRebuilt(rebuilt);
            }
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
        /// The resources folder, the persistent data path and the platform are kept.</summary>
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
            Input.ReleaseAll();
            FrameStep = DefaultFrameStep;
            Time.s_FixedDeltaTime = DefaultFixedStep;
            QuitRequested = false;
            AfterPhysicsStep = null;
            GraphicsRebuilt = null;
            UI.Graphic.TakeDirty();
            if (Resetting != null)
            {
                Resetting();
            }
        }
    }
}
