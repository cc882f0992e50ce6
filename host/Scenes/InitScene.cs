using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// InitScene_server: the boot object that holds the managers the game's classes expect, kept
    /// across scene loads.
    /// </summary>
    public static class InitScene
    {
        public static void BuildServer(HostOptions options)
        {
            GameObject root = SceneKit.Root("Core");
            Object.DontDestroyOnLoad(root);
            SceneKit.Make<Frantics.Core.TimeManager>("TimeManager", root.transform);
            SceneKit.Make<GalvoNor.Audio.GlobalAudioManager>("GlobalAudioManager", root.transform);
            root.SetActive(true);
        }
    }
}
