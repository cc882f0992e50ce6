using System.Collections.Generic;
using System.Linq;
using Frantics.Chair;
using Frantics.PlayerComponents;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// Chair_server: the table the chairs are launched along, one level per round (and the
    /// tutorial's) waiting inactive until its round loads it: the launch line at the near end, the
    /// goal zones (1, 2 and 3 points) around the bull's eye at the far end, the fall zone under the
    /// table, the spots where players wait off the table, the minimap camera above and the level's
    /// cameras. Chair_client: the phone's minimap and launcher.
    /// </summary>
    public static class Chair
    {
        private const int Levels = 3;
        private const float TableWidth = 8f;
        private const float TableLength = 16f;
        private const float BullsEyeZ = 10f;

        public static void BuildServer()
        {
            ChairSceneContext context = ServerLevel.Root<ChairSceneContext>("Chair_server");
            ServerLevel.Part<ChairNetworking>(context);
            ChairLevelManager levels = SceneKit.Make<ChairLevelManager>("ChairLevelManager", context.transform);
            levels.Set("m_TutorialLevel", Level("TutorialLevel", levels.transform, 1));
            var list = new List<ChairLevel>();
            for (int i = 0; i < Levels; i++)
            {
                list.Add(Level("Level" + i, levels.transform, 2));
            }
            levels.Set("m_Levels", list).Fill();
            ServerLevel.Part<ChairGameState>(context).Set("m_LevelManager", levels);
            ServerLevel.Players<ChairPlayerManager, ChairPlayer, ChairAI>(context, false,
                manager => manager.Set("m_PlayerSpawnManager", list[0].WaitingPlayersSpawnManager), Player, AI);
            UIServerGeneric ui = ServerLevel.Ui<ChairServerUI>(context);
            ServerLevel.ControlTutorials(ui, "AimTutorial", "JumpButtonTutorial");
            ServerLevel.Tutorials(ui, "m_TutorialAnimations", Widgets.TutorialAnimationItem(), "MinePlacementTutorial");
            Frantics.TheFox.Fox fox = ServerLevel.SwingFox(context);
            ChairCameraController camera = SceneKit.Make<ChairCameraController>("ChairCameraController", context.transform);
            camera.Set("m_StartModule", Jog.Module<FixedCameraModule>("StartModule", camera.transform))
                .Set("m_FoxIntroCameraModule", Jog.Module<FixedCameraModule>("FoxIntroCamera", camera.transform))
                .Set("m_GameplayCameraModule", Jog.Module<FixedCameraModule>("GameplayCamera", camera.transform))
                .Set("m_Fox", fox.transform)
                .Fill();
            ServerLevel.Part<ChairTutorial>(context).Set("m_TutorialCam", Jog.Module<FixedCameraModule>("TutorialCamera", context.transform));
            ServerLevel.Part<ChairServerSpecificAssets>(context).ChairMinePrefab = Mine();
            context.gameObject.SetActive(true);
        }

        /// <summary>The phone: the minimap screen (with the level's map and mask per round) beside the generic screens and launcher.</summary>
        public static void BuildClient()
        {
            ChairClientSceneContext context = ClientLevel.Root<ChairClientSceneContext>("Chair_client");
            ClientLevel.Part<ChairNetworking>(context);
            ClientLevel.Part<ChairClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<ChairClientUI>(Minimap));
            context.gameObject.SetActive(true);
        }

        private static ChairLevel Level(string name, Transform parent, int turns)
        {
            ChairLevel level = SceneKit.Make<ChairLevel>(name, parent);
            level.gameObject.SetActive(false);
            Transform t = level.transform;

            BoxCollider table = SceneKit.Make<BoxCollider>("Table", t);
            table.gameObject.layer = LayerMask.NameToLayer("GameplayGround");
            table.transform.localPosition = new Vector3(0f, -0.5f, TableLength / 2f - 2f);
            table.size = new Vector3(TableWidth, 1f, TableLength);
            BoxCollider fall = SceneKit.Make<BoxCollider>("FallZone", t);
            fall.isTrigger = true;
            fall.transform.localPosition = new Vector3(0f, -1.5f, TableLength / 2f - 2f);
            fall.size = new Vector3(TableWidth * 4f, 2f, TableLength * 3f);
            fall.gameObject.AddComponent<ChairFallTrigger>();

            GameObject bullsEye = SceneKit.Point("BullsEye", t, new Vector3(0f, 0f, BullsEyeZ)).gameObject;
            for (int points = 1; points <= 3; points++)
            {
                BoxCollider zone = SceneKit.Make<BoxCollider>(points + "PointZone", bullsEye.transform);
                zone.isTrigger = true;
                zone.size = new Vector3(8f - 2f * points, 1f, 8f - 2f * points);
                zone.gameObject.AddComponent<ChairGoalZone>().Set("m_Points", points);
            }

            Camera minimap = SceneKit.Make<Camera>("MinimapCamera", t);
            minimap.transform.localPosition = new Vector3(0f, 10f, TableLength / 2f - 2f);
            minimap.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            minimap.orthographic = true;
            minimap.orthographicSize = TableLength / 2f;
            minimap.targetTexture = new RenderTexture((int)(TableWidth * 16f), (int)(TableLength * 16f), 0);

            level.Set("m_WaitingPlayersSpawnManager", Line("WaitingSpawns", t, new Vector3(-TableWidth / 2f, 0f, -4f)))
                .Set("m_PlayerSpawnManager", Line("LaunchSpawns", t, new Vector3(-TableWidth / 2f, 0f, 0f)))
                .Set("m_NumberOfTurns", turns)
                .Set("m_BullsEyePoint", bullsEye)
                .Set("m_MinimapCamera", minimap)
                .Set("m_AIDestinationPoints", new List<Transform>
                {
                    SceneKit.Point("AITarget0", t, new Vector3(-1f, 0f, BullsEyeZ - 2f)),
                    SceneKit.Point("AITarget1", t, new Vector3(1f, 0f, BullsEyeZ - 2f)),
                    SceneKit.Point("AITarget2", t, new Vector3(0f, 0f, BullsEyeZ - 1f)),
                })
                .Set("m_AimCameraChangePoint", SceneKit.Point("AimCameraChangePoint", t, new Vector3(0f, 0f, BullsEyeZ / 2f)));
            foreach (string camera in new[] { "m_LevelCamera", "m_StartCamera", "m_EndCamera", "m_AimFarCamera", "m_AimNearCamera", "m_StaticCamera" })
            {
                level.Set(camera, Jog.Module<FollowTrackingCameraModule>(camera.Substring(2), t));
            }
            return level.Fill();
        }

        /// <summary>A line of spots across the table's width facing its far end.</summary>
        private static SpawnInLine Line(string name, Transform parent, Vector3 start)
        {
            SpawnInLine line = SceneKit.Make<SpawnInLine>(name, parent).Set("m_LineLength", TableWidth);
            line.transform.localPosition = start;
            return line;
        }

        /// <summary>
        /// The chair: its body on the player layer, its goal collider (a small trigger at its
        /// centre) that the goal zones count, slowed down by friction alone.
        /// </summary>
        private static void Player(ChairPlayer player)
        {
            GameObject go = player.gameObject;
            go.layer = LayerMask.NameToLayer("GamePlayer");
            go.GetComponent<Rigidbody>().freezeRotation = true;
            CapsuleCollider body = go.GetComponent<CapsuleCollider>();
            body.radius = 0.5f;
            body.height = 1f;
            body.center = Vector3.up * 0.5f;
            SphereCollider goal = go.AddComponent<SphereCollider>();
            goal.isTrigger = true;
            goal.radius = 0.1f;
            goal.center = Vector3.up * 0.5f;
            go.AddComponent<PlayerMovementController>().Set("b_FrictionOnly", true).Set("m_Friction", 1f).Fill();
            ChairUIPlayerTurns turnsLeft = SceneKit.Template<ChairUIPlayerTurns>("TurnsLeftIndicator");
            turnsLeft.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            player.Set("m_GoalCollider", goal).Set("m_TurnsLeftIndicatorPrefab", turnsLeft).Set("m_MaxLaunchSpeed", 20f);
        }

        /// <summary>The AI's minimap (the level's map mask per round) and where the bull's eye lies on it.</summary>
        private static void AI(ChairAI ai)
        {
            Image minimap = SceneKit.Ui<Image>("Minimap", ai.transform);
            minimap.rectTransform.sizeDelta = new Vector2(TableWidth * 16f, TableLength * 16f);
            var bullsEyes = new List<Vector2>();
            for (int i = 0; i < Levels; i++)
            {
                bullsEyes.Add(new Vector2(0.5f, 0.5f + (BullsEyeZ - (TableLength / 2f - 2f)) / TableLength));
            }
            List<ChairClientUI.ChairLevelData> maps = MapData();
            ai.Set("m_LevelData", maps).Set("m_TutorialLevelData", maps[0]).Set("m_MinimapImg", minimap).Set("m_BullsEyePoints", bullsEyes);
        }

        /// <summary>
        /// The minimap screen: the map, whose touches (the trigger hands a finger's press and release to the screen)
        /// place the mine, the placement mask over it and the marker of the chosen spot.
        /// </summary>
        private static void Minimap(ChairClientUI ui)
        {
            Image map = SceneKit.Ui<Image>("Minimap", ui.transform);
            Image mask = SceneKit.Ui<Image>("MinimapMask", map.transform);
            map.rectTransform.sizeDelta = mask.rectTransform.sizeDelta = new Vector2(TableWidth * 16f, TableLength * 16f);
            EventTrigger trigger = map.gameObject.AddComponent<EventTrigger>();
            ClientLevel.Trigger(trigger, EventTriggerType.PointerDown, ui.ClickedMinimapPanel);
            ClientLevel.Trigger(trigger, EventTriggerType.PointerUp, ui.StoppedClickMinimapPanel);
            List<ChairClientUI.ChairLevelData> maps = MapData();
            ui.Set("m_MinimapImg", map).Set("m_MinimapMaskImg", mask).Set("m_LevelData", maps).Set("m_TutorialLevelData", maps[0]);
        }

        /// <summary>Each level's minimap and its placement mask (white: a mine may go anywhere on the map), placeholders of the map's size.</summary>
        private static List<ChairClientUI.ChairLevelData> MapData()
        {
            var maps = new List<ChairClientUI.ChairLevelData>();
            for (int i = 0; i < Levels; i++)
            {
                maps.Add(new ChairClientUI.ChairLevelData { MapSprite = Map("Map" + i, Color.clear), MapMaskSprite = Map("MapMask" + i, Color.white) });
            }
            return maps;
        }

        private static Sprite Map(string name, Color colour)
        {
            var texture = new Texture2D((int)(TableWidth * 16f), (int)(TableLength * 16f));
            texture.SetPixels(Enumerable.Repeat(colour, texture.width * texture.height).ToArray());
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.one / 2f);
            sprite.name = name;
            return sprite;
        }

        /// <summary>A mine: a trigger that springs the first chair to roll over it into the air.</summary>
        private static ChairMine Mine()
        {
            ChairMine mine = SceneKit.Template<ChairMine>("ChairMine");
            CapsuleCollider trigger = mine.gameObject.AddComponent<CapsuleCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.5f;
            return mine.Fill();
        }
    }
}
