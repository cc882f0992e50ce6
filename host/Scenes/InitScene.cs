using System.Linq;
using Frantics;
using Frantics.Avatars;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.UIServer;
using GalvoNor.Audio;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// InitScene_server and InitScene_client: the boot object "Core" that holds the managers the
    /// game's classes expect, kept across scene loads, in the order the scene wakes them. The TV and
    /// the phone hand out the same avatars and colour sets, in the same order.
    /// </summary>
    public static class InitScene
    {
        private static readonly AvatarInfo.EAnimalType[] s_Animals =
        {
            AvatarInfo.EAnimalType.BABOON, AvatarInfo.EAnimalType.CHICKEN, AvatarInfo.EAnimalType.COW, AvatarInfo.EAnimalType.ELEPHANT,
            AvatarInfo.EAnimalType.ELK, AvatarInfo.EAnimalType.HOUND, AvatarInfo.EAnimalType.CROC, AvatarInfo.EAnimalType.GIRAFFE,
        };

        private static readonly Color[] s_Colors = { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, Color.cyan, Color.white, Color.gray };

        public static void BuildServer(HostOptions options)
        {
            MyNetworkManager.AIPlayerCount = options.Players;

            GameObject root = SceneKit.Root("Core");
            Object.DontDestroyOnLoad(root);
            Transform core = root.transform;

            SceneKit.Make<TimeManager>("TimeManager", core);
            SceneKit.Make<GlobalAudioManager>("GlobalAudioManager", core);
            BuildAvatars(core);
            SceneKit.Make<MyNetworkManager>("MyNetworkManager", core).networkPort = options.Port;
            SceneKit.Make<ScoringManager>("ScoringManager", core);
            SceneKit.Make<SecretMissionManager>("SecretMissionManager", core);
            BuildBoosts(core);
            SceneKit.Make<MinigameLoadingDefinitionsManager>("MinigameLoadingDefinitionsManager", core).Set("m_Definitions", LoadingDefinitions()).Fill();
            BuildTransitionCover(core);
            SceneKit.Ui<UIServerAnnouncement>("UIServerAnnouncement", core).Fill();
            BuildSubtitles(core);
            SceneKit.Make<SceneLoader>("SceneLoader", core);
            SceneKit.Make<FranticsInitializer>("FranticsInitializer", core);
            SceneKit.Make<FlowManager>("FlowManager", core);
            KeyPresser.AddTo(core, options.Press);
            TvScreen.Install();
            Menus.Build(core, options);

            root.SetActive(true);
            BuildDebugTools();
        }

        /// <summary>
        /// The init scene's debug tools, on an object of their own that they keep across scene loads: the
        /// keyboard's debug controls with their HUD (its camera, the build and frame texts, the frame-time
        /// chart), the rules' tweak menu and the memory reporter. They answer as the build settings allow.
        /// </summary>
        private static void BuildDebugTools()
        {
            GameObject tools = SceneKit.Root("DebugControls");
            GameObject hud = SceneKit.Make("DebugHUD", tools.transform);
            SceneKit.Make<GalvoNor.Profiling.FrameTimeChart>("FrameTimeChart", hud.transform);
            tools.AddComponent<DebugControls>()
                .Set("m_DebugUICamere", SceneKit.Make<Camera>("DebugUICamera", tools.transform))
                .Set("m_DebugText", SceneKit.Ui<UnityEngine.UI.Text>("DebugText", hud.transform))
                .Set("m_FpsText", SceneKit.Ui<UnityEngine.UI.Text>("FpsText", hud.transform))
                .Set("m_HUDObjects", new[] { hud });
            tools.AddComponent<FranticsDebugMenu>().Set("debugMenuPrefab", SceneKit.Prefab<DebugMenu>());
            tools.AddComponent<DebugObjectUsage>();
            tools.SetActive(true);
        }

        /// <summary>
        /// The phone's boot object: it connects to the TV at --server as --name, then loads the
        /// levels the TV tells it to.
        /// </summary>
        public static void BuildClient(HostOptions options)
        {
            if (MyNetworkManager.Instance != null)
            {
                // The splash screen of a self-test run brought the boot object along.
                return;
            }

            // A phone has a front camera for the selfie.
            Device.Cameras.Add(new WebCamDevice { name = "Front Camera", isFrontFacing = true });
            MyNetworkManager.ServerAddress = options.SelfTest ? null : options.ServerAddress;
            MyNetworkManager.LocalPlayerName = options.Name;

            GameObject root = SceneKit.Root("Core");
            Object.DontDestroyOnLoad(root);
            Transform core = root.transform;

            SceneKit.Make<TimeManager>("TimeManager", core);
            SceneKit.Make<GlobalAudioManager>("GlobalAudioManager", core);
            SceneKit.Make<VibrationManager>("VibrationManager", core);
            BuildDistributor(core);
            SceneKit.Make<MyNetworkManager>("MyNetworkManager", core).networkPort = options.Port;
            SceneKit.Make<MinigameLoadingDefinitionsManager>("MinigameLoadingDefinitionsManager", core).Set("m_Definitions", LoadingDefinitions()).Fill();
            BuildBoosts(core);
            SceneKit.Make<SceneLoader>("SceneLoader", core);
            SceneKit.Make<FranticsInitializer>("FranticsInitializer", core);
            PhoneHand.AddTo(core, options);

            root.SetActive(true);
        }

        /// <summary>
        /// The splash screen that a self-test run of the phone starts from: the phone's boot object
        /// (kept across scene loads; no TV to connect to), the automated test's runner, which begins as a
        /// phone with no TV and waits for the init scene; the loading overlay; and the splash's
        /// controller, which loads the init scene.
        /// </summary>
        public static void BuildSplash(HostOptions options)
        {
            BuildClient(options);
            GameObject camera = Engine.CreatePrefab("WebCamWidget");
            SceneKit.Make<Frantics.Wrapper.WebCamWidget>("WebCam", camera.transform).Fill();
            SceneKit.Make<ClientAITestRunner>("ClientAITestRunner").Set("WebCamWidgetPrefab", camera);
            GameObject load = SceneKit.Root("PersistantLoadUI");
            load.AddComponent<RectTransform>();
            load.AddComponent<Canvas>();
            load.AddComponent<CanvasGroup>();
            load.AddComponent<PersistantLoadUI>().Fill();
            load.SetActive(true);
            SceneKit.Make<SplashScreenController>("SplashScreenController");
        }

        /// <summary>One loading definition (icon and menu picture left empty) per game the build holds, and the crown final.</summary>
        private static MinigameLoadingDefinitions LoadingDefinitions()
        {
            var definitions = new System.Collections.Generic.List<MinigameLoadingDefinition>();
            foreach (MiniGame game in Frantics.Wrapper.EnabledGames.LoadDefaultRules().GamesToPlay)
            {
                definitions.Add(new MinigameLoadingDefinition { Name = game.levelName, LoadingAnimation = game.GameType == GameType.Minigame ? Instructions(game.levelName) : null });
            }
            definitions.Add(new MinigameLoadingDefinition { Name = "FinalCrowns" });
            return ScriptableObject.CreateInstance<MinigameLoadingDefinitions>().Set("m_Definitions", definitions);
        }

        /// <summary>A minigame's instructions, shown on the cover while it loads: how to win, with its voice line.</summary>
        private static Frantics.UIServer.TutorialAnimationSetup Instructions(string levelName)
        {
            System.Enum.TryParse(levelName.ToUpperInvariant() + "_INS_HOWTOWIN", out AudioList.Sounds voice);
            return new Frantics.UIServer.TutorialAnimationSetup
            {
                Identifier = levelName + "_HowToWin",
                AnimationItemPrefab = Widgets.TutorialAnimationItem(),
                SpriteChangeList = new System.Collections.Generic.List<Frantics.UIServer.TutorialAnimationSetup.SpriteChange>(),
                StartVO = voice,
            };
        }

        /// <summary>The avatars and colour sets that players are given (one per animal, in one order on both sides).</summary>
        private static AvatarDistributor BuildDistributor(Transform core)
        {
            int count = s_Animals.Length;
            var avatars = new AvatarInfo[count];
            var colors = new PlayerColors[count];
            for (int i = 0; i < count; i++)
            {
                avatars[i] = ScriptableObject.CreateInstance<AvatarInfo>();
                avatars[i].name = s_Animals[i].ToString();
                avatars[i].Set("m_AnimalType", s_Animals[i]).Set("m_NameKey", "GEN_Animal_" + s_Animals[i]);
                colors[i] = new PlayerColors { AvatarColor = s_Colors[i], UIColor = s_Colors[i], UISecondaryColor = s_Colors[i] };
            }
            return SceneKit.Make<AvatarDistributor>("AvatarDistributor", core)
                .Set("m_avatars", avatars)
                .Set("m_PlayerColors", colors)
                .Set("DefaultColors", new PlayerColors { AvatarColor = Color.white, UIColor = Color.white, UISecondaryColor = Color.gray });
        }

        /// <summary>The TV's avatars and colour sets, and the avatar factory with one prefab per animal (with its head bone).</summary>
        /// <summary>
        /// A crown the player won: a body that the crown stacked above it joins (the stand-in has no
        /// joints to hold a stack up, so the bodies are kinematic and stay where they are put).
        /// </summary>
        private static GameObject Crown(string name, params System.Type[] joint)
        {
            GameObject crown = Engine.CreatePrefab(name, joint);
            crown.AddComponent<Rigidbody>().isKinematic = true;
            return crown;
        }

        private static void BuildAvatars(Transform core)
        {
            BuildDistributor(core);
            var prefabs = new PlayerAvatarView[s_Animals.Length];
            for (int i = 0; i < prefabs.Length; i++)
            {
                GameObject prefab = Engine.CreatePrefab(s_Animals[i].ToString());
                // The skeleton's head bone, which the game looks up by name: the crowns the player won sit there, the fox's eyes follow it.
                SceneKit.Make(AvatarSkeletonInfo.GetBoneName(AvatarSkeletonInfo.SkeletonBones.HEAD), prefab.transform).transform.localPosition = Vector3.up * 1.5f;
                // Its hand bones, which a level pins to what the hands hold (a rope, a bomb).
                SceneKit.Point(AvatarSkeletonInfo.GetBoneName(AvatarSkeletonInfo.SkeletonBones.HAND_L), prefab.transform, new Vector3(-0.4f, 0.8f, 0f));
                SceneKit.Point(AvatarSkeletonInfo.GetBoneName(AvatarSkeletonInfo.SkeletonBones.HAND_R), prefab.transform, new Vector3(0.4f, 0.8f, 0f));
                prefabs[i] = prefab.AddComponent<PlayerAvatarView>()
                    .Set("m_CrownPrefab", Crown("Crown"))
                    .Set("m_PhysicsCrownPrefab", Crown("PhysicsCrown", typeof(FixedJoint)))
                    .Fill();
            }

            var prefabList = ScriptableObject.CreateInstance<AvatarPrefabList>().Set("m_avatarPrefabs", prefabs);
            var generalLimits = ScriptableObject.CreateInstance<AvatarCustomizeOptions>();
            generalLimits.name = "GeneralLimits";
            SceneKit.Make<PlayerAvatarFactory>("PlayerAvatarFactory", core)
                .Set("m_AvatarPrefabList", prefabList)
                .Set("m_CustomizeOptionsPrefab", new[] { generalLimits })
                .Fill();
        }

        /// <summary>
        /// The boost catalogue with the prefab of each boost a level hands out or the auction sells (the pointy hat's
        /// double score, Trappy's missile target, the sabotages frozen, moonshine and bottle rocket, the tin foil hat, the coin magnet, the auction's crowns), their names and icons.
        /// </summary>
        private static void BuildBoosts(Transform core)
        {
            var prefabs = new[]
            {
                new BoostPrefabList.BoostPrefab { id = BoostType.DoubleScore, prefab = SceneKit.Prefab<DoubleScoreBoostItem>().gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.HeatSeekingTarget, prefab = SceneKit.Prefab<HeatSeekingTargetBoostItem>().Set("m_IsSabotageItem", true).gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.TinFoilHat, prefab = SceneKit.Prefab<TinFoilHatBoostItem>().Fill().gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.CoinMagnet, prefab = SceneKit.Prefab<CoinMagnetBoostItem>().Set("m_DurationOfEffect", 10f).Fill().gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.Frozen, prefab = Sabotage<FrozenBoostItem>(3f).Set("m_XZScaleCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Fill().gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.Moonshine, prefab = Sabotage<MoonshineBoostItem>(5f).Fill().gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.BottleRocket, prefab = Sabotage<BottleRocketBoostItem>(3f).Fill().gameObject },
                new BoostPrefabList.BoostPrefab { id = BoostType.Crown, prefab = Engine.CreatePrefab("CrownItem") },
                new BoostPrefabList.BoostPrefab { id = BoostType.DoubleCrown, prefab = Engine.CreatePrefab("DoubleCrownItem") },
            }.Concat(Final.BoostPrefabs()).ToArray();
            var infos = System.Array.ConvertAll(prefabs, p => new BoostInfoList.BoostInfo { BoostType = p.id, DisplayName = p.id.ToString() });
            var icons = System.Array.ConvertAll(prefabs, p => new BoostInfoIconList.BoostIconInfo { BoostType = p.id, Sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), Vector2.one / 2f) });
            SceneKit.Make<BoostItemFactory>("BoostItemFactory", core)
                .Set("m_BoostItemPrefabs", ScriptableObject.CreateInstance<BoostPrefabList>().Set("m_BoostPrefabs", prefabs))
                .Set("m_BoostItemInfos", ScriptableObject.CreateInstance<BoostInfoList>().Set("m_BoostInfos", infos))
                .Set("m_BoostItemIconInfos", ScriptableObject.CreateInstance<BoostInfoIconList>().Set("m_BoostIconInfos", icons))
                .Fill();
        }

        /// <summary>A sabotage's item, which wears off after its seconds.</summary>
        private static T Sabotage<T>(float seconds) where T : BoostItem
        {
            return SceneKit.Prefab<T>().Set("m_IsSabotageItem", true).Set("m_DurationOfEffect", seconds);
        }

        /// <summary>The subtitles of the voice lines: their line's text in the content the subtitles show and hide.</summary>
        private static void BuildSubtitles(Transform core)
        {
            UISubtitles subtitles = SceneKit.Ui<UISubtitles>("UISubtitles", core);
            GameObject content = SceneKit.Make("SubtitleContent", subtitles.transform);
            subtitles.Set("m_SubtitleContent", content).Set("m_SubtitlesText", SceneKit.Ui<TMPro.TextMeshProUGUI>("Text", content.transform)).Fill();
        }

        /// <summary>
        /// The page-turn cover shown between levels. Its animator's controller turns the page to the
        /// cover state on "Transition" and back to the idle state on "EndTransition".
        /// </summary>
        private static void BuildTransitionCover(Transform core)
        {
            TransitionCover cover = SceneKit.Make<TransitionCover>("TransitionCover", core);
            TransitionBasicAnimation animation = SceneKit.Make<TransitionBasicAnimation>("TransitionAnimation", cover.transform);
            Animator animator = SceneKit.Make<Animator>("TransitionAnimator", animation.transform);
            animator.gameObject.AddComponent<TriggerTransition>().Set("Trigger", "Transition").Set("State", "Cover");
            animator.gameObject.AddComponent<TriggerTransition>().Set("Trigger", "EndTransition").Set("State", "Idle");
            animation.Set("m_TransitionAnimator", animator).Set("m_CoverStateName", "Cover").Set("m_EndStateName", "Idle").Fill();
            cover.Set("m_TransitionAnimation", animation);
            UIServerInstructionView instructions = SceneKit.Ui<UIServerInstructionView>("Instructions", cover.transform)
                .Set("m_MessageWidgetPrefab", Widgets.MessageWidget().gameObject)
                .Set("m_ScoreTableWidgetPrefab", SceneKit.Template<UIServerScoreTable>().Set("m_AvatarWidgetPrefab", SceneKit.Prefab<PlayerAvatarWidget>().gameObject).Fill().gameObject)
                .Fill();
            cover.Set("m_Instructions", instructions);
            cover.Fill();
        }
    }
}
