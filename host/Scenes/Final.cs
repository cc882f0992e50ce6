using System;
using System.Collections.Generic;
using Frantics;
using Frantics.Avatars;
using Frantics.Boosts;
using Frantics.Final;
using Frantics.Heavy;
using Frantics.MiteMex;
using Frantics.PlayerComponents;
using Frantics.Psycho;
using Frantics.UI;
using LansaRex.CameraSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// Final_server: the round arena (its edge at the rules' death radius) with the auction's four
    /// stands around it, where the players first bid their coins on the items of each game's final
    /// boost, then fight as the fighter of the item they got until one is left; the winner's platform
    /// and the post-credits splats beside it.
    /// </summary>
    public static class Final
    {
        private const float ArenaSize = 24f;

        /// <summary>Each game's final boost: the fighter FinalPlayerManager makes of a player who got it, and the boost item the player holds.</summary>
        private static readonly Dictionary<BoostType, Item> s_Items = new Dictionary<BoostType, Item>
        {
            { BoostType.Jog_Dash_FinalGame, new Item(Fighter<FP_Jog_NinjaDash>, () => SceneKit.Prefab<FinalJogNinjaDashBoostItem>()) },
            { BoostType.Bike_Gun_FinalGame, new Item(Fighter<FP_Bike_Banana>, () => SceneKit.Prefab<FinalBikeBoostItem>()) },
            { BoostType.Flap_Jetpack_FinalGame, new Item(Fighter<FP_Flap_JetPack>, () => SceneKit.Prefab<FinalFlapJetpackBoostItem>()) },
            { BoostType.Heavy_StompSkates_FinalGame, new Item(Fighter<FP_Heavy_Skates>, () => SceneKit.Prefab<FinalHeavySkatesBoostItem>()) },
            { BoostType.Psycho_Lance_FinalGame, new Item(Fighter<FP_Psycho_Lance>, () => SceneKit.Prefab<FinalPsychoLanceBoostItem>()) },
            { BoostType.BouncyBall_Ball_FinalGame, new Item(Fighter<FP_Bouncy_Ball>, () => SceneKit.Prefab<FinalBouncyBallBoostItem>()) },
            { BoostType.Chair_Chair_FinalGame, new Item(Fighter<FP_Chair_Chair>, () => SceneKit.Prefab<FinalChairChairBoostItem>()) },
            { BoostType.Ice_FreezeRay_FinalGame, new Item(Fighter<FP_Ice_Ray>, () => SceneKit.Prefab<FinalIceBoostItem>()) },
            { BoostType.Chu_Dynamite_FinalGame, new Item(Fighter<FP_Chu_Dynamite>, () => SceneKit.Prefab<FinalChuDynamiteBoostItem>()) },
            { BoostType.Hot_TractorWheel_FinalGame, new Item(Fighter<FP_Hot_TractorWheel>, () => SceneKit.Prefab<FinalHotTractorWheelBoostItem>()) },
            { BoostType.Kings_BaseballBat_FinalGame, new Item(Fighter<FP_Kings_BaseballBat>, () => SceneKit.Prefab<FinalKingsBaseballBatBoostItem>()) },
            { BoostType.Lock_PlaceBomb_FinalGame, new Item(Fighter<FP_Lock_Bomb>, () => SceneKit.Prefab<FinalLockBombBoostItem>()) },
            { BoostType.Rocket_Finger_FinalGame, new Item(() => Fighter<FP_Rocket_PointyFinger>(RocketFinger), () => SceneKit.Prefab<FinalRocketPointyFingerBoostItem>()) },
            { BoostType.Trappy_Mine_FinalGame, new Item(Fighter<FP_Trappy_Mine>, () => SceneKit.Prefab<FinalTrappyMineBoostItem>()) },
        };

        private class Item
        {
            public readonly Func<GameObject> Fighter;
            public readonly Func<BoostItem> Boost;

            public Item(Func<GameObject> fighter, Func<BoostItem> boost)
            {
                Fighter = fighter;
                Boost = boost;
            }
        }

        /// <summary>The boost catalogue's entries of the final boosts (the init scene's BoostItemFactory holds them).</summary>
        public static IEnumerable<BoostPrefabList.BoostPrefab> BoostPrefabs()
        {
            foreach (KeyValuePair<BoostType, Item> item in s_Items)
            {
                yield return new BoostPrefabList.BoostPrefab { id = item.Key, prefab = item.Value.Boost().gameObject };
            }
        }

        public static void BuildServer()
        {
            FinalSceneContext context = ServerLevel.Root<FinalSceneContext>("Final_server");
            context.Set("m_PlayerDiesBelowHeight", SceneKit.Point("PlayerDiesBelowHeight", context.transform, Vector3.down * 5f));
            ServerLevel.Part<FinalNetworking>(context);
            Floor(context.transform);
            foreach (float x in new[] { -5f, 5f })
            {
                // The trees standing on the arena, which the players bump into.
                SceneKit.Box(SceneKit.Make("Tree", context.transform), new Vector3(x, 1.5f, -3f), new Vector3(0.6f, 3f, 0.6f), false).gameObject.AddComponent<FinalTree>();
            }
            Transform stands = SceneKit.Make("Stands", context.transform).transform;
            var standTargets = new Transform[FinalGameState.MAX_AMOUNT_VISIBLE_ITEMS];
            for (int i = 0; i < standTargets.Length; i++)
            {
                standTargets[i] = SceneKit.Point("Stand" + i, stands, new Vector3(-6f + 4f * i, 0f, 8f));
            }
            // The coins handed out before the auction, thrown from the fox's hand in the introduction.
            Transform fox = Walk.BuildFox(context.transform).transform;
            FinalThrownCoin coin = SceneKit.Make<FinalThrownCoin>("ThrownCoin", context.transform)
                .Set("m_SoftParent", SceneKit.Point("FoxHand", fox, new Vector3(0.5f, 2f, 0f))).Fill();
            ServerLevel.Part<FinalGameState>(context)
                .Set("m_ThrownCoins", new[] { coin })
                .Set("m_FailSafeCoinSpawnPoint", SceneKit.Point("CoinSpawnPoint", context.transform, Vector3.up))
                .Set("m_FailSafeCoinGroundLevelCheck", -1f)
                .Set("m_StandTargets", standTargets)
                .Set("m_WinnerPlatform", SceneKit.Point("WinnerPlatform", context.transform, new Vector3(0f, 0f, 30f)))
                .Set("m_PostCreditsController", PostCredits(context.transform));

            var fighters = new List<FinalPlayerManager.PlayerPrefabSetup>();
            foreach (KeyValuePair<BoostType, Item> item in s_Items)
            {
                fighters.Add(new FinalPlayerManager.PlayerPrefabSetup { Type = item.Key, Prefab = item.Value.Fighter() });
            }
            Transform spawners = SceneKit.Make("Spawners", context.transform).transform;
            ServerLevel.Players<FinalPlayerManager, FinalPlayer, FinalAI>(context, false, manager => manager
                .Set("m_PlayerSpawnManager", ServerLevel.SpawnCircle(spawners, "AuctionSpawns", 8f, 0f, 0f))
                .Set("m_PlayerSpawnManagerGame", ServerLevel.SpawnCircle(spawners, "GameSpawns", 12f, 0f, 0.125f))
                .Set("m_PlayerSpawnManagerCenter", ServerLevel.SpawnCircle(spawners, "CenterSpawns", 2f, 0f, 0f))
                .Set("m_CenterSpawnPoint", SceneKit.Point("CenterSpawnPoint", spawners, Vector3.up))
                .Set("m_PlayerPrefabs", fighters)
                .Set("m_PlayerPrefab", Fighter<FinalPlayer>()), null, ai => ai
                .Set("m_ForgetDistance", 20f)
                .Set("m_TimeToNextPosition", new Vector2(0.5f, 1.5f))
                .Set("m_JumpCooldown", new Vector2(2f, 5f))
                .Set("m_AttackDistance", new Vector2(1f, 3f)));
            ServerLevel.Part<FinalServerSpecificAssets>(context)
                .Set("m_BombTemplate", Body(SceneKit.Template<FinalBomb>()).Fill())
                .Set("DefaultStompPrefab", SceneKit.Prefab<HeavyStomp>().Fill())
                .Set("DefaultJetStompPrefab", SceneKit.Prefab<HeavyStomp>().Fill())
                .Set("LancePrefab", SceneKit.Prefab<PsychoLance>().Fill())
                .Set("m_MineTemplate", SceneKit.Prefab<FinalMine>().Fill());
            // The skates that Heavy's fighter wears, which the rules asset holds.
            Resources.Load<FinalRules>("Rules/FinalRules").m_StandardSkates = new FP_Heavy_Skates.Skates
            {
                Left = SceneKit.Prefab<AvatarItemAttacher>("LeftSkate"),
                Right = SceneKit.Prefab<AvatarItemAttacher>("RightSkate"),
            };
            ServerLevel.Ui<FinalServerUI>(context);
            // The main camera with its post processing, whose profile the final's camera keeps to restore.
            GameObject main = context.GetComponentInChildren<Camera>(true).gameObject;
            main.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
            FinalCameraController camera = SceneKit.Make<FinalCameraController>("FinalCameraController", context.transform);
            camera.Set("m_Camera", main.AddComponent<ModularCamera>().Fill())
                .Set("m_TrackingModule", Jog.Module<RelativeTrackingCameraModule>("TrackingModule", camera.transform)).Fill();
            ServerLevel.Part<FinalPlaceableTracker>(context);
            ServerLevel.Part<FinalTutorial>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>A fighter prefab: the player's body on the slippery arena, moved by the tilt and jumping by its physics.</summary>
        private static GameObject Fighter<T>() where T : FinalPlayer
        {
            return Fighter<T>(null);
        }

        private static GameObject Fighter<T>(Action<T> setup) where T : FinalPlayer
        {
            GameObject prefab = UnityEngine.StandIn.Engine.CreatePrefab(typeof(T).Name);
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<CapsuleCollider>();
            T player = prefab.AddComponent<T>()
                .Set("m_AimingArrowPrefab", AimingArrow())
                .Set("m_PaddlePrefab", SceneKit.Prefab<AuctionPaddleColor>().gameObject)
                .Set("m_FrozenPrefab", SceneKit.Prefab<AvatarItemAttacher>("Frozen").gameObject);
            prefab.AddComponent<PlayerMovementController>();
            prefab.AddComponent<GenericPhysicsController>();
            prefab.AddComponent<GenericCollisions>();
            ServerLevel.PlayerBody(player);
            player.Fill();
            foreach (AvatarItemAttacher item in player.GetComponentsInChildren<AvatarItemAttacher>(true))
            {
                // The items a fighter wears (a belt, skates) are tinted in its player's colour.
                item.gameObject.AddComponent<PlayerColoredRenderer>();
            }
            setup?.Invoke(player);
            return player.gameObject;
        }

        /// <summary>The foam finger's punch animation, and the line from the finger to the electro pin that its boost item holds.</summary>
        private static void RocketFinger(FP_Rocket_PointyFinger player)
        {
            Transform finger = player.Get<Component>("m_Finger").transform;
            finger.gameObject.AddComponent<Animator>();
            player.Get<LansaRex.LineRendererFromTransforms>("m_LineRenderer").Set("m_Points", new[] { finger, player.transform });
        }

        /// <summary>A thrown item's body: a ball of radius 0.5.</summary>
        private static T Body<T>(T item) where T : Component
        {
            item.gameObject.AddComponent<Rigidbody>();
            item.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
            return item;
        }

        /// <summary>The arena's floor: square tiles of gameplay ground (their tops at height 0), each a ground part that an earthquake drops.</summary>
        private static void Floor(Transform root)
        {
            Transform floor = SceneKit.Make<FinalDestructibleFloor>("Floor", root).transform;
            const int tiles = 4;
            float size = ArenaSize / tiles;
            for (int x = 0; x < tiles; x++)
            {
                for (int z = 0; z < tiles; z++)
                {
                    BoxCollider tile = ServerLevel.Ground(floor, size, size);
                    tile.transform.localPosition = new Vector3((x + 0.5f) * size - ArenaSize / 2f, 0f, (z + 0.5f) * size - ArenaSize / 2f);
                    tile.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                    tile.gameObject.AddComponent<FinalGroundPart>();
                }
            }
        }

        /// <summary>The arrow under a player that aims its throw: projectors, each with its material.</summary>
        private static GameObject AimingArrow()
        {
            GenericAimingArrow arrow = SceneKit.Prefab<GenericAimingArrow>();
            foreach (Projector projector in arrow.GetComponentsInChildren<Projector>(true))
            {
                projector.material = new Material((Shader)null);
            }
            return arrow.gameObject;
        }

        /// <summary>The post credits: a splat for each loser and the winner's, where the winner drops in.</summary>
        private static FinalPostCreditsController PostCredits(Transform root)
        {
            FinalPostCreditsController credits = SceneKit.Make<FinalPostCreditsController>("PostCredits", root);
            var losers = new Animator[3];
            for (int i = 0; i < losers.Length; i++)
            {
                losers[i] = SceneKit.Make<Animator>("LoserSplat" + i, credits.transform);
            }
            return credits.Set("m_LoserSplats", losers).Fill();
        }

        /// <summary>Final_client: the phone's auction (the stands to bid on, the coins to bid), then its tilt and action button in the fight.</summary>
        public static void BuildClient()
        {
            FinalClientSceneContext context = ClientLevel.Root<FinalClientSceneContext>("Final_client");
            ClientLevel.Part<FinalNetworking>(context);
            ClientLevel.Part<FinalClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<FinalClientUI>(ui =>
            {
                GameObject auction = ClientLevel.Hidden(SceneKit.Ui<RectTransform>("AuctionPanel", ui.transform).gameObject);
                var stands = new Button[FinalGameState.MAX_AMOUNT_VISIBLE_ITEMS];
                for (int i = 0; i < stands.Length; i++)
                {
                    stands[i] = ClientLevel.Button("Stand" + i, auction.transform);
                }
                ui.Set("m_AuctionPanel", auction)
                    .Set("m_StandButtons", stands)
                    .Set("m_LessButton", ClientLevel.Button("LessButton", auction.transform))
                    .Set("m_MoreButton", ClientLevel.Button("MoreButton", auction.transform))
                    .Set("m_BidText", SceneKit.Make<TextMeshProUGUI>("BidText", auction.transform))
                    .Set("m_BidPlacedPanel", ClientLevel.Hidden(SceneKit.Ui<RectTransform>("BidPlacedPanel", ui.transform).gameObject))
                    .Set("m_WinPanel", ClientLevel.Hidden(SceneKit.Ui<RectTransform>("WinPanel", ui.transform).gameObject))
                    .Set("m_LosePanel", ClientLevel.Hidden(SceneKit.Ui<RectTransform>("LosePanel", ui.transform).gameObject));
            }), null, ScriptableObject.CreateInstance<FinalUIClientSettings>());
            context.gameObject.SetActive(true);
        }
    }
}
