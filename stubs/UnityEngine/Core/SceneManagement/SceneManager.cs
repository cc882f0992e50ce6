// Stand-in for the engine's SceneManager (UnityEngine.SceneManagement). Scenes are not files: loading a scene calls the
// builder that the host registered under its name (Engine.RegisterScene), at the start of the next frame, then raises
// sceneLoaded. Single mode first destroys every object of the loaded scenes (DontDestroyOnLoad objects stay).
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The engine types these as UnityAction<...>; plain Action delegates take the same handlers.
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return new Scene(Scenes.ActiveHandle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (Scenes.SceneData data in Scenes.LoadedScenes())
            {
                if (data.Name == name)
                {
                    return new Scene(data.Handle);
                }
            }
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scenes.QueueLoad(sceneName, mode, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            return Scenes.QueueLoad(sceneName, mode, operation) ? operation : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Scenes.QueueUnload(scene.handle, operation);
            return operation;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
        }

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            if (sceneUnloaded != null)
            {
                sceneUnloaded(scene);
            }
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
