using Frantics.Trappy;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Trappy_server: the 9 by 9 grid on the fields plane, one unit a cell (cell (x, y) spans x to
    /// x + 1 and y to y + 1 on the plane's X and Z). The players spawn on the bottom row; the
    /// flag (the noodle soup) waits on the top row at (5, 8); a few cells are obstacles, and one of
    /// two spike layouts is chosen each round. The fox watches from its pillow; the missile comes
    /// from the front of the grid.
    /// </summary>
    public static class Trappy
    {
        private static readonly Vector2Int[] s_SpawnPoints = { new Vector2Int(1, 0), new Vector2Int(3, 0), new Vector2Int(5, 0), new Vector2Int(7, 0) };
        private static readonly Vector2Int[] s_Obstacles = { new Vector2Int(2, 4), new Vector2Int(6, 5) };
        private static readonly Vector2Int[][] s_SpikeLayouts = { new[] { new Vector2Int(4, 3), new Vector2Int(1, 6) }, new[] { new Vector2Int(3, 4), new Vector2Int(7, 7) } };

        public static void BuildServer()
        {
            TrappySceneContext context = ServerLevel.Root<TrappySceneContext>("Trappy_server");
            ServerLevel.Part<TrappyNetworking>(context);
            TrappyFoxIntro fox = Walk.BuildFox<TrappyFoxIntro>(context.transform);
            Fields(context);
            SceneKit.Make<TrappyGameState>("TrappyGameState", context.transform)
                .Set("m_FoxPillow", SceneKit.Point("FoxPillow", context.transform, new Vector3(4.5f, 0f, 11f)))
                .Set("m_FoxPillowEndPoint", SceneKit.Point("FoxPillowEnd", context.transform, new Vector3(4.5f, 0f, 14f)))
                .Set("m_FoxIntro", fox)
                .Set("m_HeatSeekingMissilePrefab", Missile())
                .Set("m_MissileSpawnPoint", SceneKit.Point("MissileSpawn", context.transform, new Vector3(4.5f, 1f, -3f)))
                .Fill();
            ServerLevel.Players<TrappyPlayerManager, TrappyPlayer, TrappyAI>(context, false, manager => manager
                .Set("m_PlayerPrefab", PlayerPrefab())
                .Set("m_TrapPlacerPrefab", Placer()));
            Frantics.UIServer.UIServerGeneric ui = ServerLevel.Ui<TrappyServerUI>(context, specific =>
            {
                Transform panel = SceneKit.Make("TrapCountPanel", specific.transform).transform;
                specific.Set("m_TrapCountPanel", panel).Set("m_TrapCountText", SceneKit.Make<UnityEngine.UI.Text>("TrapCountText", panel));
            });
            ServerLevel.ControlTutorials(ui, "MovingTutorial", "PlaceTrapsTutorial");
            ServerLevel.Tutorials(ui, "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "FlagTutorial");
            ServerLevel.SabotageTutorial(ui);
            // The win shot wakes before the controller, which hands it the object it tracks.
            RelativeTrackingCameraModule winCamera = Jog.Module<RelativeTrackingCameraModule>("WinCamera", context.transform);
            TrappyCameraController camera = SceneKit.Make<TrappyCameraController>("TrappyCameraController", context.transform);
            camera.Set("m_FoxIntroCameraModule", Jog.Module<FixedCameraModule>("FoxIntroCameraModule", camera.transform))
                .Set("m_WinCamera", winCamera)
                .Set("m_Fox", fox.transform)
                .Fill();
            ServerLevel.Part<TrappyTutorial>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Trappy_client: the phone's minimap to hide the mine on, and the swipes.</summary>
        public static void BuildClient()
        {
            TrappyClientSceneContext context = ClientLevel.Root<TrappyClientSceneContext>("Trappy_client");
            ClientLevel.Part<TrappyNetworking>(context);
            ClientLevel.Part<TrappyClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<TrappyClientUI>(ui => ui.Set("m_FieldsUI", Minimap(ui.transform))));
            context.gameObject.SetActive(true);
        }

        /// <summary>
        /// The phone's minimap to hide the mine on, shown while the mines are placed: a touch area
        /// over the grid's picture (columns 2 to 8 drawn, 136 units a cell, from 35, 425 of the
        /// picture), which sits so that the area's centre is over the middle of the grid; the
        /// confirm button a tap on a free cell brings up.
        /// </summary>
        private static TrappyFieldsClientUI Minimap(Transform parent)
        {
            TrappyFieldsClientUI minimap = SceneKit.Ui<TrappyFieldsClientUI>("FieldsUI", parent);
            minimap.gameObject.AddComponent<UnityEngine.UI.Image>();
            UnityEngine.UI.Image picture = SceneKit.Ui<UnityEngine.UI.Image>("FieldsImage", minimap.transform);
            picture.rectTransform.localPosition = -new Vector3(35f + 136f * 3.5f, 425f + 136f * 4.5f, 0f);
            UnityEngine.UI.Button confirm = SceneKit.Template<UnityEngine.UI.Button>("MinimapConfirmButton");
            confirm.gameObject.AddComponent<UnityEngine.UI.Image>();
            SceneKit.Make("Text", confirm.transform).AddComponent<TMPro.TextMeshProUGUI>();
            minimap.Set("m_FieldsImage", picture).Set("m_MinimapConfirmButtonPrefab", confirm.Fill()).Fill();
            minimap.gameObject.SetActive(false);
            return minimap;
        }

        /// <summary>
        /// The fields manager: the plane with its floor, the flag resting on the top row, the
        /// spawn points, the obstacles, the spike layouts to choose from, and the walls marking the
        /// rows where no mine may go (shown while the mines are placed).
        /// </summary>
        private static void Fields(TrappySceneContext context)
        {
            TrappyFieldsManager manager = SceneKit.Make<TrappyFieldsManager>("TrappyFieldsManager", context.transform);
            GameObject plane = SceneKit.Make("FieldsPlane", manager.transform);
            BoxCollider floor = plane.AddComponent<BoxCollider>();
            floor.size = new Vector3(9f, 0.2f, 9f);
            floor.center = new Vector3(4.5f, -0.1f, 4.5f);

            Rigidbody soup = SceneKit.Make<Rigidbody>("NoodleSoup", context.transform);
            soup.isKinematic = true;
            soup.transform.position = new Vector3(5.5f, 0.25f, 8.5f);
            soup.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);

            foreach (Vector2Int cell in s_SpawnPoints)
            {
                Item("SpawnPoint", manager.transform, cell, FieldType.SPAWNPOINT);
            }
            foreach (Vector2Int cell in s_Obstacles)
            {
                Item("Obstacle", manager.transform, cell, FieldType.OBSTACLE);
            }
            Transform spawner = SceneKit.Make("TrapsRandomSpawner", manager.transform).transform;
            for (int i = 0; i < s_SpikeLayouts.Length; i++)
            {
                Transform layout = SceneKit.Make("SpikeLayout" + i, spawner).transform;
                foreach (Vector2Int cell in s_SpikeLayouts[i])
                {
                    Item("Spikes", layout, cell, FieldType.SPIKE_TRAP).Set("m_AnimationTrigger", "Activate");
                }
            }
            GameObject walls = SceneKit.Make<TrappyWallX>("NoMineRows", manager.transform).gameObject;
            walls.SetActive(false);

            manager.Set("m_FieldsPlane", plane)
                .Set("m_NoodleSoup", soup.gameObject)
                .Set("m_TrapsRandomSpawner", spawner)
                .Fill();
        }

        /// <summary>
        /// A field item on a cell. The fields manager reads an item's cell from its position on the
        /// plane a row up, so the item stands at (x, 0, y + 1).
        /// </summary>
        private static TrappyFieldItem Item(string name, Transform parent, Vector2Int cell, FieldType type)
        {
            TrappyFieldItem item = SceneKit.Make<TrappyFieldItem>(name + cell, parent);
            item.transform.position = new Vector3(cell.x, 0f, cell.y + 1);
            return item.Set("m_FieldType", type).Fill();
        }

        /// <summary>The grid player: its body never falls (it steps from cell to cell).</summary>
        private static GameObject PlayerPrefab()
        {
            TrappyPlayer player = SceneKit.Template<TrappyPlayer>();
            player.GetComponent<Rigidbody>().isKinematic = true;
            return player.Fill().gameObject;
        }

        /// <summary>The mine warning: a marker coloured for the mine's owner.</summary>
        private static TrappyTrapPlacer Placer()
        {
            TrappyTrapPlacer placer = SceneKit.Template<TrappyTrapPlacer>();
            SceneKit.Make<MeshRenderer>("Marker", placer.transform);
            return placer.Fill();
        }

        /// <summary>The heat-seeking missile: a kinematic body it moves itself, and a trigger that meets its target.</summary>
        private static GameObject Missile()
        {
            TrappyHeatSeekingMissile missile = SceneKit.Template<TrappyHeatSeekingMissile>();
            Rigidbody body = missile.GetComponent<Rigidbody>() ?? missile.gameObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            SphereCollider trigger = missile.gameObject.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.3f;
            return missile.Fill().gameObject;
        }
    }
}
