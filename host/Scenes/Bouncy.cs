/*
 * Builds the Bouncy server and phone scenes out of objects made under one root context, wired to
 * each other through Set calls; the root is switched on as the last step of each build. The server
 * build creates the stage first because the spike strips and the side walls are parented to it.
 * The game state then takes the spike holder, and the player manager takes the Spawns, Player and
 * AI methods as callbacks. The fox is made before the camera controller, which needs its
 * transform.
 */
using Frantics.Boosts;
using Frantics.Bouncy;
using Frantics.PlayerComponents;
using Frantics.UIServer;
using GalvoNor.AI;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Bouncy_server: the square stage the players bounce on, with spikes along its edges, a ball
    /// spawner rolling balls across it, and the drop below it out of bounds; a grabber claw waits
    /// above each player's spawn. Bouncy_client: the phone's tilt and action button.
    /// </summary>
    public static class Bouncy
    {
        /// <summary>
        /// The side of the square stage, from which the spikes, walls, spawn circle, dynamite area
        /// and missile point are derived; with 10 the stage runs from -5 to 5 on x and z.
        /// </summary>
        private const float StageSize = 10f;

        public static void BuildServer()
        {
            BouncySceneContext context = ServerLevel.Root<BouncySceneContext>("Bouncy_server");
            ServerLevel.Part<BouncyNetworking>(context);
            // Built before the game state and the stage manager because both parent objects to the
            // returned stage.
            GameObject stage = Stage(context.transform);
            ServerLevel.Part<BouncyGameState>(context).Set("m_SpikesHolder", Spikes(stage.transform));
            // Method groups passed as callbacks that set up the manager's spawns, the player
            // object and the AI object.
            ServerLevel.Players<BouncyPlayerManager, BouncyPlayer, BouncyAI>(context, false, Spawns, Player, AI);
            UIServerGeneric ui = ServerLevel.Ui<BouncyServerUI>(context);
            ServerLevel.Tutorials(ui, "m_ControlTutorial", Widgets.TutorialAnimationItem(true), "MovementTutorial");
            ServerLevel.ControlTutorials(ui, "DropTutorial");
            ServerLevel.Tutorials(ui, "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "Dynamite");
            StageManager(context, stage.transform);
            SceneKit.Make<BouncyDangerManager>("BouncyDangerManager", context.transform)
                .Set("m_HeatSeekingMissilePrefab", Missile())
                .Set("m_MissileSpawnPoint", SceneKit.Point("MissileSpawnPoint", context.transform, new Vector3(0f, 6f, -StageSize)))
                .Fill();
            SceneKit.Make<BouncyDynamiteManager>("BouncyDynamiteManager", context.transform)
                .Set("m_DynamitePrefab", Dynamite())
                .Set("m_LeftLowerFrontCorner", new Vector3(-StageSize / 3f, 1f, -StageSize / 3f))
                .Set("m_RightUpperBackCorner", new Vector3(StageSize / 3f, 1.5f, StageSize / 3f))
                .Set("m_MinDistFromCenter", 1f)
                .Fill();
            // Kept in a local because the camera controller below is given the fox's transform.
            Frantics.TheFox.Fox fox = ServerLevel.SwingFox(context);
            Camera(context, fox);
            ServerLevel.Part<BouncyTutorial>(context);
            ServerLevel.Part<BouncyServerSpecificAssets>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>The phone: the generic screens (tilt, the action button) and the level's manager.</summary>
        public static void BuildClient()
        {
            BouncyClientSceneContext context = ClientLevel.Root<BouncyClientSceneContext>("Bouncy_client");
            ClientLevel.Part<BouncyNetworking>(context);
            ClientLevel.Part<BouncyClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<BouncyClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>The floor (gameplay ground) and, well below it, the out-of-bounds zone that deflates whoever falls off.</summary>
        private static GameObject Stage(Transform root)
        {
            GameObject stage = SceneKit.Make("Stage", root);
            ServerLevel.Ground(stage.transform, StageSize, StageSize);
            // A box 60 × 4 × 60 (six stage widths) centred 8 below the floor, so it spans heights
            // -10 to -6 and catches falls from well past the edges.
            Zone<BouncyOutOfBounds>("OutOfBounds", stage.transform, new Vector3(0f, -8f, 0f), new Vector3(StageSize * 6f, 4f, StageSize * 6f));
            return stage;
        }

        /// <summary>A strip of raised spikes along each edge of the stage.</summary>
        private static GameObject Spikes(Transform stage)
        {
            GameObject holder = SceneKit.Make("Spikes", stage);
            // 5 - 0.25 = 4.75, so a strip 0.5 wide is centred half its width inside the border,
            // with its outer face on the stage edge at 5.
            float edge = StageSize / 2f - 0.25f;
            Vector3[] centres = { new Vector3(edge, 0.25f, 0f), new Vector3(-edge, 0.25f, 0f), new Vector3(0f, 0.25f, edge), new Vector3(0f, 0.25f, -edge) };
            for (int i = 0; i < centres.Length; i++)
            {
                // The first two centres lie at ±x and run along z; the other two lie at ±z and run
                // along x, so each strip spans the full side of 10 and the four overlap at the
                // corners.
                Vector3 size = i < 2 ? new Vector3(0.5f, 0.5f, StageSize) : new Vector3(StageSize, 0.5f, 0.5f);
                Zone<BouncySpikeTrap>("SpikeStrip" + i, holder.transform, centres[i], size).Set("m_IsActive", true).Fill();
            }
            return holder;
        }

        /// <summary>The stage's containers: a ball spawner rolling balls across the stage between two low walls.</summary>
        private static void StageManager(Component root, Transform stage)
        {
            BouncyLevelStageManager manager = SceneKit.Make<BouncyLevelStageManager>("BouncyLevelStageManager", root.transform);
            Transform balls = SceneKit.Make("Balls", manager.transform).transform;
            Transform spawners = SceneKit.Make("BallSpawners", manager.transform).transform;
            // Placed at x = -4, one unit in from the left edge and two up, after Fill, so the
            // position is set on the finished spawner.
            SceneKit.Make<BouncyBallSpawner>("BallSpawner", spawners).Set("m_BallPrefab", RollingBall()).Set("m_SpawnParent", balls)
                .Set("m_StartDelayDuration", 6f).Set("m_IntervalDuration", 8f).Fill()
                .transform.position = new Vector3(-StageSize / 2f + 1f, 2f, 0f);
            foreach (float x in new[] { -1f, 1f })
            {
                // Centred at x = ±5.25 and 0.5 wide, so each wall covers 5 to 5.5, just outside
                // the spike strips on the same sides. The false argument makes them solid, unlike
                // the trigger boxes, which pass true.
                SceneKit.Box(SceneKit.Make("Wall", stage), new Vector3(x * (StageSize / 2f + 0.25f), 0.25f, 0f), new Vector3(0.5f, 0.5f, StageSize), false).gameObject.tag = "Wall";
            }
            manager.Set("m_BallsContainer", balls).Set("m_BallSpawnersContainer", spawners).Fill();
        }

        private static void Spawns(BouncyPlayerManager manager)
        {
            foreach (string field in new[] { "m_Spawns4Players", "m_Spawns3Players" })
            {
                // Substring(2) drops the "m_" prefix to name the created object, for example
                // "Spawns4Players"; the circle's radius argument is half the stage, 5.
                manager.Set(field, ServerLevel.SpawnCircle(manager.transform, field.Substring(2), StageSize / 2f, 3f, 0f));
            }
            for (int i = 0; i < 4; i++)
            {
                // Add is called on the public list directly, so the list must already exist; one
                // claw is made per spawn of the four-player layout.
                manager.m_GrabberAnimators.Add(SceneKit.Make<Animator>("GrabberClaw" + i, manager.transform));
            }
        }

        /// <summary>The ball: a sphere on the player layer, steered by tilting, with its ground trigger just below.</summary>
        private static void Player(BouncyPlayer player)
        {
            GameObject go = player.gameObject;
            go.layer = LayerMask.NameToLayer("GamePlayer");
            CapsuleCollider ball = go.GetComponent<CapsuleCollider>();
            // A radius of 0.5 with a height of 1 leaves no cylindrical part, so the capsule acts
            // as a sphere of diameter 1.
            ball.radius = 0.5f;
            ball.height = 1f;
            // Rotation is frozen so collisions don't spin the ball; the movement controller is
            // also told not to turn it toward its acceleration.
            go.GetComponent<Rigidbody>().freezeRotation = true;
            go.AddComponent<PlayerMovementController>()
                .Set("m_Acceleration", 12f).Set("m_UseMaxSpeed", true).Set("m_MaxSpeed", 5f).Set("b_RotateTowardsAccelDirection", false).Fill();
            SphereCollider ground = SceneKit.Make<BouncyBallTrigger>("GroundTrigger", go.transform).gameObject.AddComponent<SphereCollider>();
            ground.isTrigger = true;
            // Offset 0.6 down with radius 0.4, the trigger spans from 0.2 to 1.0 below the
            // player's origin, so it only touches what lies beneath the ball.
            ground.center = Vector3.down * 0.6f;
            ground.radius = 0.4f;
        }

        /// <summary>The AI tilts towards a rival on the stage's plane and presses the button every few seconds.</summary>
        private static void AI(BouncyAI ai)
        {
            ai.gameObject.AddComponent<AIGyroMovement>().Set("m_UpIsZ", true).Fill();
            ai.gameObject.AddComponent<AISteerToTarget>().Set("m_NormalizeVector", true).Fill();
            ai.Set("m_MinButtonPressInterval", 1f).Set("m_MaxButtonPressInterval", 3f);
        }

        private static void Camera(Component root, Frantics.TheFox.Fox fox)
        {
            BouncyCameraController camera = SceneKit.Make<BouncyCameraController>("BouncyCameraController", root.transform);
            camera.Set("m_StartModule", Jog.Module<RelativeTrackingCameraModule>("StartModule", camera.transform))
                .Set("m_GameCamera", Jog.Module<RelativeTrackingCameraModule>("GameCamera", camera.transform))
                .Set("m_RoundResultCamera", Jog.Module<RelativeTrackingCameraModule>("RoundResultCamera", camera.transform))
                .Set("m_Fox", fox.transform)
                .Fill();
        }

        /// <summary>A rolling ball that deflates the players it meets.</summary>
        private static GameObject RollingBall()
        {
            BouncyRollingBall ball = SceneKit.Template<BouncyRollingBall>("RollingBall");
            // The rolling ball and the missile share this tag.
            ball.gameObject.tag = "HurtOrKillPlayer";
            ball.gameObject.AddComponent<Rigidbody>().freezeRotation = true;
            ball.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
            return ball.Set("m_UseTorque", false).Set("m_RollSpeed", 4f).Fill().gameObject;
        }

        /// <summary>The missile a heat-seeking target draws: it flies straight at its target and deflates it.</summary>
        private static GameObject Missile()
        {
            BouncyHeatSeekingMissile missile = SceneKit.Template<BouncyHeatSeekingMissile>("HeatSeekingMissile");
            missile.gameObject.tag = "HurtOrKillPlayer";
            Rigidbody body = missile.GetComponent<Rigidbody>();
            // A kinematic body without gravity neither falls nor is pushed by collisions, so it
            // moves only where its own component sends it.
            body.isKinematic = true;
            body.useGravity = false;
            missile.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
            return missile.Fill().gameObject;
        }

        /// <summary>The dynamite: a trigger that sticks to the first player to touch it and blows up its holder.</summary>
        private static GameObject Dynamite()
        {
            StickyDynamiteBoostItem dynamite = SceneKit.Template<StickyDynamiteBoostItem>("Dynamite");
            // The collider is a trigger, so a player touching the dynamite is detected without
            // being blocked by it.
            dynamite.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            return dynamite.Fill().gameObject;
        }

        private static T Zone<T>(string name, Transform parent, Vector3 centre, Vector3 size) where T : Component
        {
            // Creates the named object, gives it a trigger box at the given centre and size, and
            // returns the component it adds, so the callers can chain Set and Fill on it.
            return SceneKit.Box(SceneKit.Make(name, parent), centre, size, true).gameObject.AddComponent<T>();
        }
    }
}
