using Frantics;
using Frantics.Cust;
using Frantics.UI;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>Cust_server: the lobby, where players join in crates and a pack is chosen on the selection screens.</summary>
    public static class Cust
    {
        public static void BuildServer(HostOptions options)
        {
            RegisterSelfie();

            CustSceneContext context = ServerLevel.Root<CustSceneContext>("Cust_server");
            ServerLevel.Part<CustNetworking>(context);
            ServerLevel.Part<CustGameState>(context);
            ServerLevel.Players<CustPlayerManager, CustPlayer, CustAI>(context, true, manager => manager.Set("m_CratePrefab", Crate()));
            GameObject buttons = Widgets.ButtonsAvailable().gameObject;
            ServerLevel.Ui<CustServerUI>(context, ui => ui
                .Set("m_UIButtonsAvailablePrefab", buttons)
                .Set("m_MinigamePickerPrefab", SelScreens.BuildNavigator(buttons))
                .Set("m_UIHelpPrevab", Menus.Help())
                .Set("m_UIFirstTimeEndPrefab", Menus.FirstTimeEnd()));
            ServerLevel.Part<CustCameraController>(context);
            PackChooser.AddTo(context.transform, options);
            PadPresser.AddTo(context.transform, "the first-time end slides", () => context.CustServerUI.UIFirstTimeEnd.isActiveAndEnabled
                && context.CustServerUI.UIFirstTimeEnd.GetComponent<CanvasGroup>().alpha == 1f);
            context.gameObject.SetActive(true);
        }

        /// <summary>The placeholder selfie (of the AI players, and of a phone that took none).</summary>
        private static void RegisterSelfie()
        {
            Engine.RegisterAsset("DummyPics/Avatar_Default_Selfie", new Texture2D(256, 256) { name = "Avatar_Default_Selfie" });
        }

        /// <summary>The crate a player arrives in: full size at every height, a short shake that fades out.</summary>
        private static GameObject Crate()
        {
            CustCreationBox crate = SceneKit.Template<CustCreationBox>("Crate")
                .Set("m_HeightToScale", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(10f, 1f)))
                .Set("m_ShakeAmplitude", AnimationCurve.EaseInOut(0f, 0.3f, 0.5f, 0f))
                .Fill();
            return crate.gameObject;
        }

        /// <summary>
        /// Cust_client: the phone's lobby. Its screens, in the order the screen manager steps through
        /// them: the selfie, the analysis, the animal it gave, the name, the confirmation (whose edit
        /// buttons lead back), the animal picker, shaking out of the crate, and the everybody-ready
        /// button; and the overlays over them (turn up the sound, no camera, the fox's message on the
        /// TV, another version).
        /// </summary>
        public static void BuildClient()
        {
            RegisterSelfie();
            CustClientSceneContext context = ClientLevel.Root<CustClientSceneContext>("Cust_client");
            ClientLevel.Part<CustNetworking>(context);
            ClientLevel.Part<CustClientManager>(context);
            ClientLevel.Part<CustClientPlayerStorage>(context);
            PressButton ready = SceneKit.Template<PressButton>("EverybodyReadyButton");
            ready.gameObject.AddComponent<ButtonFillController>().Fill();
            ClientLevel.Ui(context, ClientLevel.Specific<CustClientUI>(ui => ui
                .Set("m_ScreenManagerPrefab", Screens())
                .Set("m_EverybodyReadyButtonPrefab", ready.Fill())));
            context.gameObject.SetActive(true);
        }

        private static CustScreenManager Screens()
        {
            CustScreenManager manager = SceneKit.Template<CustScreenManager>("CustScreenManager");
            Transform t = manager.transform;
            var screens = new[]
            {
                TakePicture(t).gameObject, Analyze(t).gameObject, ShowAnimal(t).gameObject, Name(t).gameObject,
                Confirm(t).gameObject, GetAnimal(t).gameObject, SceneKit.Ui<CustShapeScreen>("ShapeScreen", t).gameObject,
                SceneKit.Ui<CustFinishScreen>("FinishScreen", t).gameObject,
            };
            foreach (GameObject screen in screens)
            {
                // The avatar widget (the camera's view, then the photo in the animal's ring) shows from the selfie to the confirmation.
                Component component = (Component)screen.GetComponent<ICustClientScreen>();
                component.Set("m_ShowAvatarWidget", System.Array.IndexOf(screens, screen) <= 4).Fill();
                screen.SetActive(false);
            }

            GameObject sound = ClientLevel.Overlay("TurnUpSoundOverlay", t);
            ClientLevel.Button("AcceptButton", sound.transform, manager.AcceptTurnUpSound);
            GameObject noCamera = ClientLevel.Overlay("CameraNotAvailableOverlay", t);
            ClientLevel.Button("AcceptButton", noCamera.transform, manager.AcceptCameraUnavailable);
            GameObject version = ClientLevel.Overlay("VersionMismatchOverlay", t);
            ClientLevel.Button("AcceptButton", version.transform, manager.AcceptVersionMismatch);
            return manager.Set("m_Screens", screens)
                .Set("m_TurnUpSoundOverlay", sound)
                .Set("m_CameraNotAvailableOverlay", noCamera)
                .Set("m_AcceptFoxMessageOverlay", ClientLevel.Overlay("AcceptFoxMessageOverlay", t))
                .Set("m_VersionMismatchOverlay", version)
                .Fill();
        }

        private static CustTakePictureScreen TakePicture(Transform parent)
        {
            CustTakePictureScreen screen = SceneKit.Ui<CustTakePictureScreen>("TakePictureScreen", parent);
            return screen.Set("m_TakePictureButton", ClientLevel.Button("TakePictureButton", screen.transform, screen.ClickedTakePictureButton));
        }

        /// <summary>The silhouettes wobble one after another: the wobble's clip calls back at its end.</summary>
        private static CustAnalyzeScreen Analyze(Transform parent)
        {
            CustAnalyzeScreen screen = SceneKit.Ui<CustAnalyzeScreen>("AnalyzeScreen", parent);
            Animator animator = SceneKit.Ui<Animator>("AnimalAnimator", screen.transform);
            animator.gameObject.AddComponent<AnimationCallback>();
            var wobble = new AnimationClip { name = "Wobble" }.Set("m_Length", 0.4f);
            wobble.events = new[] { new AnimationEvent { functionName = "EndOfAnimation", time = 0.4f } };
            animator.runtimeAnimatorController = new RuntimeAnimatorController().Set("m_AnimationClips", new[] { wobble });
            var silhouettes = new System.Collections.Generic.List<Sprite> { Silhouette("Silhouette0"), Silhouette("Silhouette1") };
            return screen.Set("m_AnimalAnimator", animator).Set("m_AnimalSilhoutteSprites", silhouettes);
        }

        private static Sprite Silhouette(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        private static CustShowAnimalScreen ShowAnimal(Transform parent)
        {
            return SceneKit.Ui<CustShowAnimalScreen>("ShowAnimalScreen", parent);
        }

        /// <summary>The name field opens the phone's keyboard; each change of its text and its done key go to the screen.</summary>
        private static CustNameScreen Name(Transform parent)
        {
            CustNameScreen screen = SceneKit.Ui<CustNameScreen>("NameScreen", parent);
            TouchKeyboardTMPInputField field = SceneKit.Ui<TouchKeyboardTMPInputField>("NameInputField", screen.transform);
            field.gameObject.AddComponent<UnityEngine.UI.Image>();
            field.fontAsset = ScriptableObject.CreateInstance<TMPro.TMP_FontAsset>();
            field.characterLimit = 12;
            field.onValueChanged.AddPersistentListener(screen.OnChangedName);
            return screen.Set("m_NameInputField", field)
                .Set("m_ContinueButton", ClientLevel.Button("ContinueButton", screen.transform, screen.ClickedContinue));
        }

        private static CustConfirmScreen Confirm(Transform parent)
        {
            CustConfirmScreen screen = SceneKit.Ui<CustConfirmScreen>("ConfirmScreen", parent);
            ClientLevel.Button("EditPhotoButton", screen.transform, screen.ClickedEditPhoto);
            ClientLevel.Button("EditAnimalButton", screen.transform, screen.ClickedEditAnimal);
            ClientLevel.Button("EditNameButton", screen.transform, screen.ClickedEditName);
            return screen.Set("m_ContinueButton", ClientLevel.Button("ContinueButton", screen.transform, screen.ClickedContinue));
        }

        /// <summary>The animal picker: a panel with the (inactive) template of its buttons, copied once per animal.</summary>
        private static CustGetAnimalScreen GetAnimal(Transform parent)
        {
            CustGetAnimalScreen screen = SceneKit.Ui<CustGetAnimalScreen>("GetAnimalScreen", parent);
            RectTransform panel = SceneKit.Ui<RectTransform>("SelectAnimalsPanel", screen.transform);
            CustSelectAnimalButton template = ClientLevel.Button("SelectAnimalButton", panel).gameObject.AddComponent<CustSelectAnimalButton>().Fill();
            template.gameObject.SetActive(false);
            return screen.Set("m_SelectAnimalsPanel", panel).Set("m_SelectAnimalButtonTemplate", template.gameObject);
        }
    }
}
