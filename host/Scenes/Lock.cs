using System.Collections.Generic;
using Frantics.Core;
using Frantics.Lock;
using Frantics.Spawners;
using Frantics.TheFox;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Lock_server: a walled square arena, the players on a circle around the middle, and the unarmed bombs that
    /// fall from above onto it (the round's spawner and the practice's), rented from the level's pool.
    /// </summary>
    public static class Lock
    {
        private const float ArenaSize = 16f;

        public static void BuildServer()
        {
            LockSceneContext context = ServerLevel.Root<LockSceneContext>("Lock_server");
            // The camera looks down on the arena from its far side (tilting towards a point steers towards it).
            Transform view = context.GetComponentInChildren<Camera>(true).transform;
            view.position = new Vector3(0f, 14f, 12f);
            view.rotation = Quaternion.Euler(50f, 180f, 0f);
            ServerLevel.Part<LockNetworking>(context);
            Arena(context.transform);
            Crates(context.transform);
            LockPoolManager pool = SceneKit.Make<LockPoolManager>("LockPoolManager", context.transform).Set("m_LockSceneContext", context).Fill();
            LockBomb bomb = Bomb();
            Walk.BuildFox(context.transform);
            SceneKit.Make<LockGameState>("LockGameState", context.transform)
                .Set("m_BombSpawners", new[] { BombSpawner("BombSpawner", context.transform, pool, bomb) })
                .Set("m_TutorialBombSpawners", new[] { BombSpawner("TutorialBombSpawner", context.transform, pool, bomb) })
                .Set("m_FoxDramaController", context.GetComponentInChildren<FoxDramaController>(true))
                .Set("m_ThrowBomb", ThrowBomb(context.transform, bomb))
                .Fill();
            ServerLevel.Players<LockPlayerManager, LockPlayer>(context, false,
                manager => manager.Set("m_PlayerSpawnManager", ServerLevel.SpawnCircle(manager.transform, "PlayerSpawns", 8f, 0.1f, 0f)),
                Ai(), Player);
            ServerLevel.Part<LockServerSpecificAssets>(context);
            UIServerGeneric ui = ServerLevel.Ui<LockServerUI>(context);
            ServerLevel.ControlTutorials(ui, "Movement", "ThrowBomb");
            ServerLevel.Tutorials(ui, "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "MergeBomb");
            LockCameraController camera = SceneKit.Make<LockCameraController>("LockCameraController", context.transform);
            foreach (string module in new[] { "m_FoxNearCamera", "m_FoxFarCamera", "m_GameCamera" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            camera.Fill();
            LockAIManager ai = SceneKit.Make<LockAIManager>("LockAIManager", context.transform);
            foreach (string point in new[] { "m_AITopPoint", "m_AIBottomPoint" })
            {
                Transform t = SceneKit.Make(point.Substring(2), ai.transform).transform;
                t.position = new Vector3(0f, 0f, (point == "m_AITopPoint" ? 1f : -1f) * ArenaSize / 4f);
                ai.Set(point, t);
            }
            ai.Fill();
            ServerLevel.Part<LockTutorial>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Lock_client: the phone's tilt walks its player, its button sends off a carried bomb; it buzzes while one burns short.</summary>
        public static void BuildClient()
        {
            LockClientSceneContext context = ClientLevel.Root<LockClientSceneContext>("Lock_client");
            ClientLevel.Part<LockNetworking>(context);
            ClientLevel.Part<LockClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<LockClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>The floor and four walls around it.</summary>
        private static void Arena(Transform root)
        {
            Transform arena = SceneKit.Make("Arena", root).transform;
            ServerLevel.Ground(arena, ArenaSize, ArenaSize);
            for (int side = 0; side < 4; side++)
            {
                Vector3 outward = Quaternion.Euler(0f, 90f * side, 0f) * Vector3.forward;
                Vector3 size = side % 2 == 0 ? new Vector3(ArenaSize, 3f, 1f) : new Vector3(1f, 3f, ArenaSize);
                SceneKit.Box("Wall" + side, arena, outward * (ArenaSize + 1f) / 2f + Vector3.up * 1.5f, size);
            }
        }

        /// <summary>
        /// Crates at the arena's corners that a blast breaks, each leaving a pickup that lets a player carry one bomb
        /// more; a fresh copy of them stands at each round.
        /// </summary>
        private static void Crates(Transform root)
        {
            LockBombCountPowerup pickup = SceneKit.Template<LockBombCountPowerup>("BombCountPowerup");
            pickup.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            SphereCollider touch = pickup.gameObject.AddComponent<SphereCollider>();
            touch.isTrigger = true;
            GameObject crates = SceneKit.Make("Crates", root);
            for (int corner = 0; corner < 4; corner++)
            {
                Vector3 position = Quaternion.Euler(0f, 45f + 90f * corner, 0f) * Vector3.forward * (ArenaSize * 0.45f) + Vector3.up * 0.5f;
                SceneKit.Box("Crate" + corner, crates.transform, position, Vector3.one).gameObject.AddComponent<LockExplodable>()
                    .Set("m_PossiblePowerups", new LockBasePowerup[] { pickup.Fill() })
                    .Set("m_ChanceOfSpawningPickup", 1f)
                    .Fill();
            }
            SceneKit.Make<LockObjectResetter>("CratesResetter", root).Set("m_ResetObjects", new List<GameObject> { crates });
        }

        /// <summary>A player standing upright, its carried bombs stacked from a point above its head.</summary>
        private static void Player(LockPlayer player)
        {
            ServerLevel.Upright(player);
            Transform carry = SceneKit.Make("BombCarryPoint", player.transform).transform;
            carry.localPosition = new Vector3(0f, 2.3f, 0f);
            player.Set("m_BombCarryPoint", carry);
        }

        /// <summary>The AI prefab, whose steering pulls towards its target.</summary>
        private static GameObject Ai()
        {
            LockAI ai = SceneKit.Template<LockAI>();
            ai.GetComponent<GalvoNor.AI.AISteerToTarget>().Weight = -1f;
            return ai.Fill().gameObject;
        }

        /// <summary>The bomb prefab: a ball with the rules' default configuration.</summary>
        private static LockBomb Bomb()
        {
            LockBomb bomb = SceneKit.Template<LockBomb>("Bomb").Set("m_BombConfigurationName", "Default");
            bomb.gameObject.AddComponent<Rigidbody>();
            bomb.gameObject.AddComponent<SphereCollider>().radius = 0.4f;
            return bomb.Fill();
        }

        /// <summary>
        /// A spawner of bombs from the pool, at random points above the arena, that starts spawning when switched on
        /// (the game state switches it on in its round, or in the practice).
        /// </summary>
        private static ObjectSpawnerController BombSpawner(string name, Transform root, LockPoolManager pool, LockBomb bomb)
        {
            ObjectSpawnerController spawner = SceneKit.Make<ObjectSpawnerController>(name, root)
                .Set("m_UsePool", true)
                .Set("m_PoolManager", pool)
                .Set("m_AutostartRoundOnEnable", true);
            SpawnRandomPosInsideRadius area = SceneKit.Make<SpawnRandomPosInsideRadius>("SpawnArea", spawner.transform)
                .Set("m_SpawnRadius", ArenaSize / 3f)
                .Set("b_UseSpawnerPosition", true);
            area.transform.position = new Vector3(0f, 6f, 0f);
            SceneKit.AddEntry(spawner, "m_SpawnInfos")
                .Set("m_SpawnManagers", new List<SpawnManager> { area })
                .Set("m_ObjectsToSpawn", new List<GameObject> { bomb.gameObject })
                .Set("m_RoundNumbers", new List<int>())
                .Set("m_GameModes", new List<Frantics.EGameMode>())
                .Set("m_EnableCountsAsRoundStart", true)
                .Set("m_SpawnAtInterval", true)
                .Set("m_SpawnAtIntervalCount", 1)
                .Set("m_InitialInterval", 1f)
                .Set("m_MinInterval", 2f)
                .Set("m_MaxInterval", 3f)
                .Set("m_MaxActiveObjectsCount", 8);
            spawner.gameObject.SetActive(false);
            return spawner;
        }

        /// <summary>The bomb the fox drops at the intro, hidden until it shows; thrown, it leaves a real bomb at the middle.</summary>
        private static LockThrowBomb ThrowBomb(Transform root, LockBomb bomb)
        {
            GameObject go = SceneKit.Make("ThrowBomb", root);
            go.AddComponent<Rigidbody>();
            Transform spawnPoint = SceneKit.Make("BombSpawnPosition", root).transform;
            spawnPoint.position = new Vector3(0f, 6f, 0f);
            LockThrowBomb throwBomb = go.AddComponent<LockThrowBomb>()
                .Set("m_BombToSpawn", bomb.gameObject)
                .Set("m_BombSpawnPosition", spawnPoint);
            go.SetActive(false);
            return throwBomb;
        }
    }
}
