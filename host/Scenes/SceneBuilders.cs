using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>Registers a builder for every scene the game loads by name.</summary>
    public static class SceneBuilders
    {
        public static void RegisterAll(HostOptions options)
        {
            Engine.RegisterScene(Frantics.EssentialSceneNames.GetServerSceneName(Frantics.EssentialSceneNames.SCENE_INIT), () => InitScene.BuildServer(options));
        }
    }
}
