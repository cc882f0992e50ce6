using Frantics.Avatars;
using Frantics.Psycho;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Psycho_server: the open arena (what leaves one side comes back on the other), the players on
    /// a circle around the middle, each on its unicycle with its lance beside it, and the donuts
    /// (regular, valuable, explosive, practice) rented from their pools by the round's spawner.
    /// </summary>
    public static class Psycho
    {
        public static void BuildServer()
        {
            PsychoSceneContext context = ServerLevel.Root<PsychoSceneContext>("Psycho_server");
            ServerLevel.Part<PsychoNetworking>(context);
            ServerLevel.Ground(context.transform, 40f, 24f);
            ServerLevel.Part<PsychoPrefabList>(context)
                .Set("m_RegularDonutPrefab", Donut("RegularDonut", PsychoDonut.EDonutType.REGULAR))
                .Set("m_TutorialDonutPrefab", Donut("TutorialDonut", PsychoDonut.EDonutType.REGULAR))
                .Set("m_ValuableDonutPrefab", Donut("ValuableDonut", PsychoDonut.EDonutType.VALUABLE))
                .Set("m_ExplosiveDonutPrefab", Donut("ExplosiveDonut", PsychoDonut.EDonutType.EXPLOSIVE));
            ServerLevel.Part<PsychoPoolManager>(context);
            ServerLevel.Part<PsychoGameState>(context)
                .Set("m_RoundCameraModule", Jog.Module<FixedCameraModule>("RoundCamera", context.transform))
                .Set("m_DonutSpawner", SceneKit.Make<PsychoDonutSpawner>("DonutSpawner", context.transform));
            ServerLevel.Players<PsychoPlayerManager, PsychoPlayer, PsychoAI>(context, false, manager => manager
                .Set("m_PlayerSpawnManager", ServerLevel.SpawnCircle(manager.transform, "PlayerSpawns", 16f, 0.1f, 0f)), Player);
            ServerLevel.Part<PsychoServerSpecificAssets>(context)
                .Set("LancePrefab", Lance("Lance"))
                .Set("SuperLancePrefab", Lance("SuperLance"));
            ServerLevel.Part<PsychoBoundsManager>(context);
            ServerLevel.Part<PsychoSlowMoManager>(context);
            UIServerGeneric ui = ServerLevel.Ui<PsychoServerUI>(context);
            ServerLevel.Tutorials(ui, "m_ControlTutorial", Widgets.TutorialAnimationItem(true), "Movement");
            ServerLevel.ControlTutorials(ui, "SwingButton");
            ServerLevel.Tutorials(ui, "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "ExplosiveDonutPickedUp", "ValuableDonutPickedUp");
            PsychoCameraController camera = SceneKit.Make<PsychoCameraController>("PsychoCameraController", context.transform);
            camera.Set("m_FoxNearCamera", Jog.Module<FixedCameraModule>("FoxNearCamera", camera.transform))
                .Set("m_FoxFarCamera", Jog.Module<FixedCameraModule>("FoxFarCamera", camera.transform))
                .Set("m_EndCameraModule", Jog.Module<RelativeTrackingCameraModule>("EndCamera", camera.transform))
                .Fill();
            Walk.BuildFox(context.transform);
            ServerLevel.Part<PsychoTutorial>(context)
                .Set("m_TutorialDonutSpawner", SceneKit.Make<PsychoDonutSpawner>("TutorialDonutSpawner", context.transform).Set("m_IsTutorialSpawner", true));
            context.gameObject.SetActive(true);
        }

        /// <summary>Psycho_client: the phone's tilt steers the unicycle, its button swings the lance.</summary>
        public static void BuildClient()
        {
            PsychoClientSceneContext context = ClientLevel.Root<PsychoClientSceneContext>("Psycho_client");
            ClientLevel.Part<PsychoNetworking>(context);
            ClientLevel.Part<PsychoClientManager>(context);
            ClientLevel.Ui(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>The player (its references filled) on its unicycle, whose seat (the attachment) takes the player's colour.</summary>
        private static void Player(PsychoPlayer player)
        {
            player.Fill();
            SceneKit.Make<PlayerColoredRenderer>("Unicycle", player.transform.Find("AttachmentParent"));
            ServerLevel.Upright(player);
        }

        /// <summary>
        /// A lance prefab: a solid pole reaching ahead of its owner at donut height (every part of
        /// it counts as the tip), the root its donuts are stacked on, tinted in the owner's colour.
        /// </summary>
        private static PsychoLance Lance(string name)
        {
            PsychoLance lance = SceneKit.Template<PsychoLance>(name);
            lance.gameObject.AddComponent<PlayerColoredRenderer>();
            BoxCollider pole = lance.gameObject.AddComponent<BoxCollider>();
            pole.center = new Vector3(0f, 0.5f, 1.5f);
            pole.size = new Vector3(0.4f, 1f, 2.5f);
            Transform root = SceneKit.Make("CollectionRoot", lance.transform).transform;
            root.localPosition = new Vector3(0f, 0.5f, 1f);
            return lance.Set("m_CollectionRoot", root).Fill();
        }

        /// <summary>A donut prefab of the given kind: a small ball resting on the floor.</summary>
        private static PsychoDonut Donut(string name, PsychoDonut.EDonutType type)
        {
            PsychoDonut donut = SceneKit.Template<PsychoDonut>(name).Set("m_DonutType", type);
            donut.gameObject.AddComponent<Rigidbody>();
            donut.gameObject.AddComponent<SphereCollider>().radius = 0.4f;
            return donut.Fill();
        }
    }
}
