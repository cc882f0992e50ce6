using System.Collections.Generic;
using Frantics.Kings;
using Frantics.PlayerComponents;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Kings_server: king of the hill in the XY plane. A floor between two walls, cannons on the floor at both
    /// sides aimed at the hill (a platform hanging above the middle, held by its hinge, with the hill trigger on
    /// top), the win meter above it, and the box that players must stay in.
    /// </summary>
    public static class Kings
    {
        private const float HillHeight = 4f;
        private const float HillWidth = 5f;
        private static readonly float[] s_CannonX = { -7f, 7f, -10f, 10f, -12f, 12f };

        public static void BuildServer()
        {
            KingsSceneContext context = ServerLevel.Root<KingsSceneContext>("Kings_server");
            // The camera looks at the play plane from its far side (a tilt to the right moves a player to the left of the world).
            Transform view = context.GetComponentInChildren<Camera>(true).transform;
            view.position = new Vector3(0f, 6f, 24f);
            view.rotation = Quaternion.Euler(0f, 180f, 0f);
            ServerLevel.Part<KingsNetworking>(context);
            Ground(context.transform);
            KingsWinMeter meter = WinMeter(context.transform);
            Platform(context.transform, meter);
            var cannons = new List<GameObject>();
            foreach (float x in s_CannonX)
            {
                cannons.Add(Cannon(context.transform, x));
            }
            ServerLevel.Part<KingsGameState>(context);
            ServerLevel.Players<KingsPlayerManager, KingsPlayer, KingsAI>(context, false,
                manager => manager.Set("m_Cannons", cannons.ToArray()).Set("m_PlayerSpawnManager", Spawns(manager.transform)),
                Player);
            ServerLevel.ControlTutorials(ServerLevel.Ui<UIServerGameSpecific>(context), "Movement", "HitTutorial", "ShootTutorial");
            Camera(context, meter);
            var lights = new Light[s_CannonX.Length];
            KingsLightsController lightsController = SceneKit.Make<KingsLightsController>("LightsController", context.transform);
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i] = SceneKit.Make<Light>("SpotLight" + i, lightsController.transform);
            }
            lightsController.Set("m_PlayerSpotLights", lights);
            ServerLevel.Part<KingsTutorial>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Kings_client: the phone's launcher aims and fires its cannon, its tilt steers, its button swings the club.</summary>
        public static void BuildClient()
        {
            KingsClientSceneContext context = ClientLevel.Root<KingsClientSceneContext>("Kings_client");
            ClientLevel.Part<KingsNetworking>(context);
            ClientLevel.Part<KingsClientManager>(context);
            ClientLevel.Ui(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>The floor and the walls (ground the players land on) and the box they must stay inside.</summary>
        private static void Ground(Transform root)
        {
            ServerLevel.Ground(root, 30f, 4f);
            Solid("WallLeft", root, new Vector3(-14.5f, 30f, 0f), new Vector3(1f, 62f, 4f));
            Solid("WallRight", root, new Vector3(14.5f, 30f, 0f), new Vector3(1f, 62f, 4f));
            BoxCollider safe = SceneKit.Make<BoxCollider>("SafeTrigger", root);
            safe.gameObject.AddComponent<KingsSafeTrigger>();
            safe.isTrigger = true;
            safe.center = new Vector3(0f, 31f, 0f);
            safe.size = new Vector3(30f, 68f, 10f);
        }

        private static BoxCollider Solid(string name, Transform parent, Vector3 position, Vector3 size)
        {
            BoxCollider box = SceneKit.Box(name, parent, position, size);
            box.gameObject.layer = LayerMask.NameToLayer("GameplayGround");
            box.gameObject.tag = "Ground";
            return box;
        }

        /// <summary>The meter above the hill: four bar cells, the readouts and the bulb pins.</summary>
        private static KingsWinMeter WinMeter(Transform root)
        {
            KingsWinMeter meter = SceneKit.Make<KingsWinMeter>("WinMeter", root);
            meter.transform.position = new Vector3(0f, HillHeight + 6f, 2f);
            meter.barMaterials = new Material[4];
            for (int i = 0; i < meter.barMaterials.Length; i++)
            {
                meter.barMaterials[i] = new Material((Shader)null) { name = "BarCell" + i };
            }
            meter.partialCellIntensity = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            return meter.Fill();
        }

        /// <summary>The hanging platform: its body held by a hinge, the hill trigger on top, the drapery over the meter.</summary>
        private static void Platform(Transform root, KingsWinMeter meter)
        {
            KingsPlatform platform = SceneKit.Make<KingsPlatform>("KingsPlatform", root);
            platform.transform.position = new Vector3(0f, HillHeight, 0f);
            BoxCollider floor = Solid("Platform", platform.transform, new Vector3(0f, -0.5f, 0f), new Vector3(HillWidth, 1f, 4f));
            floor.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            floor.gameObject.AddComponent<HingeJoint>();
            GameObject drapery = SceneKit.Make("Drapery", platform.transform);
            drapery.AddComponent<Animator>();
            platform.Set("m_Platform", floor.gameObject)
                .Set("m_Animator", platform.gameObject.AddComponent<Animator>())
                .Set("m_Drapery", drapery);
            BoxCollider hill = SceneKit.Make<BoxCollider>("HillTrigger", platform.transform);
            hill.isTrigger = true;
            hill.center = new Vector3(0f, 0.75f, 0f);
            hill.size = new Vector3(HillWidth, 1.5f, 4f);
            hill.gameObject.AddComponent<KingsHillTrigger>().Set("m_WinMeter", meter);
        }

        /// <summary>A cannon on the floor, where players sit to be shot: its barrel aimed steeply up towards the hill.</summary>
        private static GameObject Cannon(Transform root, float x)
        {
            KingsCannon cannon = SceneKit.Make<KingsCannon>("Cannon" + x, root);
            cannon.transform.position = new Vector3(x, 0f, 0f);
            Transform barrel = SceneKit.Make("Barrel", cannon.transform).transform;
            barrel.localPosition = new Vector3(0f, 1.2f, 0f);
            Transform pin = SceneKit.Make("PinPoint", barrel).transform;
            Transform target = SceneKit.Make("TargetPoint", cannon.transform).transform;
            target.position = new Vector3(x - Mathf.Sign(x) * 3f, HillHeight + 6f, 0f);
            cannon.Set("m_BarrelTransform", barrel)
                .Set("m_PinPoint", pin)
                .Set("m_PinPointBack", pin)
                .Set("m_CenterPoint", cannon.transform)
                .Set("m_TargetPoint", target);
            return cannon.Fill().gameObject;
        }

        /// <summary>Where players come back after leaving the box: a line along the floor.</summary>
        private static SpawnInLine Spawns(Transform parent)
        {
            SpawnInLine spawns = SceneKit.Make<SpawnInLine>("PlayerSpawns", parent);
            spawns.transform.position = new Vector3(-6f, 0f, 0f);
            return spawns.Set("m_LineLength", 12f);
        }

        /// <summary>A player whose capsule (a unit high, on its feet, as outside a cannon) holds its juggling club.</summary>
        private static void Player(KingsPlayer player)
        {
            CapsuleCollider capsule = player.GetComponent<CapsuleCollider>();
            capsule.height = 1f;
            capsule.center = new Vector3(0f, 0.5f, 0f);
            player.Set("m_JugglingClub", Club(player.transform));
        }

        /// <summary>The juggling club in the right hand: its hitting collider, tagged to hurt.</summary>
        private static Frantics.AvatarItemAttacher Club(Transform player)
        {
            Frantics.AvatarItemAttacher club = SceneKit.Make<Frantics.AvatarItemAttacher>("JugglingClub", player);
            club.Config.Slot = Frantics.AttacherItemSlot.HAND_RIGHT;
            SceneKit.Make<MeshRenderer>("ClubMesh", club.transform);
            BoxCollider hit = SceneKit.Make<BoxCollider>("ClubHit", club.transform);
            hit.gameObject.tag = "HurtOrKillPlayer";
            hit.center = new Vector3(0f, 0.5f, 0.8f);
            hit.size = new Vector3(0.6f, 0.8f, 0.6f);
            return club.Fill();
        }

        /// <summary>The camera: the gameplay camera tracking the players and the meter, the fox's and the win camera.</summary>
        private static void Camera(KingsSceneContext context, KingsWinMeter meter)
        {
            KingsCameraController camera = SceneKit.Make<KingsCameraController>("KingsCameraController", context.transform);
            camera.Set("m_WinMeterPIO", meter.gameObject)
                .Set("m_GameplayCamera", Jog.Module<RelativeTrackingCameraModule>("GameplayCamera", camera.transform))
                .Set("m_FoxIntroCameraModule", Jog.Module<FixedCameraModule>("FoxIntroCamera", camera.transform))
                .Set("m_WinCameraModule", Jog.Module<FixedCameraModule>("WinCamera", camera.transform))
                .Set("m_WinPOI", meter.transform);
            Walk.BuildFox(context.transform);
            Frantics.TheFox.Fox fox = context.GetComponentInChildren<Frantics.TheFox.Fox>(true);
            GameObject trapez = SceneKit.Make("Trapez", fox.transform);
            trapez.transform.position = new Vector3(0f, 12f, 0f);
            fox.Set("m_UseSwing", true).Set("m_Trapez", trapez);
            camera.Set("m_Fox", fox.transform).Fill();
        }
    }
}
