using Frantics.TheFox;
using Frantics.Walk;
using Frantics;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>Walk_server: the walk between games, where the fox announces the next game once the players are ready.</summary>
    public static class Walk
    {
        public static void BuildServer()
        {
            WalkSceneContext context = ServerLevel.Root<WalkSceneContext>("Walk_server");
            ServerLevel.Part<WalkNetworking>(context);
            ServerLevel.Part<WalkGameState>(context);
            ServerLevel.Players<WalkPlayerManager, WalkPlayer, WalkAI>(context, false);
            ServerLevel.Ui<WalkServerUI>(context);
            ServerLevel.Part<WalkCameraController>(context);
            BuildFox(context.transform);
            ServerLevel.Part<WalkEnvironmentSpawner>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Walk_client: the phone between games (the games list, the ready button, the fox's tactical talk).</summary>
        public static void BuildClient()
        {
            WalkClientSceneContext context = ClientLevel.Root<WalkClientSceneContext>("Walk_client");
            ClientLevel.Part<WalkNetworking>(context);
            ClientLevel.Part<WalkClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<WalkClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>The fox who announces the next game: its drama controller with the lip sync, the additive animation layer and the tail.</summary>
        public static Fox BuildFox(Transform root)
        {
            return BuildFox<Fox>(root);
        }

        /// <summary>The same fox holding the level's own kind of fox (its intro).</summary>
        public static T BuildFox<T>(Transform root) where T : Fox
        {
            T fox = SceneKit.Make<T>("Fox", root);
            Transform head = SceneKit.Make("head", fox.transform).transform;
            SceneKit.Make(Fox.LEFT_EYE_NAME, head);
            SceneKit.Make(Fox.RIGHT_EYE_NAME, head);
            // The drama controller sits on the fox's animated body (its animator).
            FoxDramaController drama = SceneKit.Make<FoxDramaController>("FoxDrama", fox.transform);
            drama.gameObject.AddComponent<Animator>();
            SceneKit.Make<LipSync>("LipSync", drama.transform).Fill();
            FoxAdditiveController additive = SceneKit.Make<FoxAdditiveController>("FoxAdditive", drama.transform);
            additive.Set("m_Animator", additive.gameObject.AddComponent<Animator>()).Fill();
            drama.Set("m_FoxAnimator", additive.Anim)
                .Set("m_FoxTail", SceneKit.Make<MeshRenderer>("FoxTail", drama.transform).gameObject)
                .Fill();
            return fox.Set("m_FoxDramaController", drama).Set("m_FoxAnimator", additive.Anim).Fill();
        }
    }
}
