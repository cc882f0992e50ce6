using Frantics.UI;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The phone's settings panel, as its prefab holds it: over the screen, a header with back and
    /// close, the main page with the settings buttons (tilt input, gyro calibration, help, about,
    /// leave the game, terms and privacy), one page per setting, and the leave-game page on top.
    /// </summary>
    public static class ClientSettings
    {
        public static ClientSettingsPanel Panel()
        {
            ClientSettingsPanel panel = SceneKit.Template<ClientSettingsPanel>("SettingsPanel");
            panel.gameObject.AddComponent<Image>();
            RectTransform stretch = panel.GetComponent<RectTransform>();
            stretch.anchorMin = Vector2.zero;
            stretch.anchorMax = Vector2.one;
            Transform t = panel.transform;

            RectTransform main = SceneKit.Ui<RectTransform>("MainPanel", t);
            foreach (ClientSettingsButton.SettingType type in new[]
            {
                ClientSettingsButton.SettingType.INPUT_TYPE, ClientSettingsButton.SettingType.CALIBRATION, ClientSettingsButton.SettingType.HELP,
                ClientSettingsButton.SettingType.ABOUT, ClientSettingsButton.SettingType.DISCONNECT,
            })
            {
                Button button = ClientLevel.Button(type + "Button", main);
                ClientSettingsButton setting = button.gameObject.AddComponent<ClientSettingsButton>().Set("m_Type", type).Fill();
                button.onClick.AddPersistentListener(setting.OnClick);
            }
            ClientLevel.Button("TermsOfUseButton", main, panel.ClickedTermsOfUse);
            ClientLevel.Button("PrivacyPolicyButton", main, panel.ClickedPrivacyPolicy);

            Button back = ClientLevel.Button("BackButton", t);
            back.onClick.AddBoolPersistentListener(panel.OpenMainPanel, false);
            panel.Set("m_MainPanel", main)
                .Set("m_BackButton", back.transform)
                .Set("m_CloseButton", ClientLevel.Button("CloseButton", t, panel.ClickedClose).transform)
                .Set("m_AboutPanel", SceneKit.Ui<RectTransform>("AboutPanel", t))
                .Set("m_FirstTimeUsePanel", FirstTimeUse(t).transform)
                .Set("m_CalibrationPanel", Calibration(t).transform)
                .Set("m_InputPanel", TiltInput(t).transform);

            GameObject leave = ClientLevel.Overlay("LeaveGamePanel", t, true);
            leave.AddComponent<CanvasGroup>();
            ClientLevel.Button("LeaveButton", leave.transform, panel.ClickedLeaveGame);
            ClientLevel.Button("StayButton", leave.transform).onClick.AddBoolPersistentListener(panel.EnableLeaveGamePanel, false);
            return panel.Set("m_LeaveGamePanel", leave.transform).Fill();
        }

        /// <summary>The tilt input page: a button per sensor, with its on, off and unavailable marks.</summary>
        private static UIClientSettingsInput TiltInput(Transform parent)
        {
            UIClientSettingsInput page = SceneKit.Ui<UIClientSettingsInput>("InputPanel", parent);
            CanvasGroup gyro = SceneKit.Ui<CanvasGroup>("GyroGroup", page.transform);
            ClientLevel.Button("GyroButton", gyro.transform, page.EnableGyro);
            CanvasGroup accelerometer = SceneKit.Ui<CanvasGroup>("AccGroup", page.transform);
            ClientLevel.Button("AccButton", accelerometer.transform, page.EnableAccelerometer);
            return page.Set("m_GyroGroup", gyro.gameObject).Set("m_GyroCanvasGroup", gyro)
                .Set("m_AccGroup", accelerometer.gameObject).Set("m_AccCanvasGroup", accelerometer)
                .Fill();
        }

        /// <summary>
        /// The gyro calibration page: the intro (start, or back to the default), the live page with
        /// the hold-to-confirm button, the error page (again) and the completion page. The accepted
        /// pitch runs from -10 to 80 degrees.
        /// </summary>
        private static UIClientSettingsGyroCalibration Calibration(Transform parent)
        {
            UIClientSettingsGyroCalibration page = SceneKit.Ui<UIClientSettingsGyroCalibration>("CalibrationPanel", parent);
            GameObject intro = SceneKit.Ui<RectTransform>("IntroPanel", page.transform).gameObject;
            ClientLevel.Button("StartButton", intro.transform, page.OpenCalibrationPanel);
            ClientLevel.Button("DefaultButton", intro.transform, page.ResetCalibrationToDefault);
            GameObject live = SceneKit.Ui<RectTransform>("LivePanel", page.transform).gameObject;
            SceneKit.Ui<GyroCalibrationButton>("ConfirmButton", live.transform).Set("m_CalibrationPage", page).Set("m_HoldDuration", 2f)
                .gameObject.AddComponent<Image>();
            GameObject error = SceneKit.Ui<RectTransform>("ErrorPanel", page.transform).gameObject;
            ClientLevel.Button("AgainButton", error.transform, page.OpenCalibrationPanel);
            foreach (GyroCalibrationButton confirm in page.GetComponentsInChildren<GyroCalibrationButton>(true))
            {
                confirm.Fill();
            }
            return page.Set("m_IntroPanel", intro).Set("m_CalibrationPanel", live).Set("m_ErrorPanel", error)
                .Set("m_MinAngle", -10f).Set("m_MaxAngle", 80f).Set("m_IndicatorRange", 300f)
                .Fill();
        }

        /// <summary>
        /// The first-time pages, side by side on a strip that a swipe moves: five pages with their
        /// dots, the animated page's images, and the calibration on the last page; the skip button
        /// that builds for desktops show.
        /// </summary>
        private static UIClientFirstTimeUse FirstTimeUse(Transform parent)
        {
            UIClientFirstTimeUse pages = SceneKit.Ui<UIClientFirstTimeUse>("FirstTimeUsePanel", parent);
            RectTransform strip = SceneKit.Ui<RectTransform>("Pages", pages.transform);
            var panels = new RectTransform[5];
            var dots = new GameObject[panels.Length];
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i] = SceneKit.Ui<RectTransform>("Page" + i, strip);
                dots[i] = SceneKit.Ui<Image>("PageDot" + i, pages.transform).gameObject;
            }
            var images = new[] { SceneKit.Ui<Image>("SequenceImage0", panels[1]), SceneKit.Ui<Image>("SequenceImage1", panels[1]) };
            return pages.Set("m_Panels", panels).Set("m_PageDots", dots).Set("m_AnimatedSequenceImages", images)
                .Set("m_MovingTransform", strip)
                .Set("m_TransitionCurve", AnimationCurve.EaseInOut(0f, 0f, 0.4f, 1f))
                .Set("m_DebugSkipButton", ClientLevel.Button("SkipButton", pages.transform, pages.DebugSkip).gameObject)
                .Fill();
        }
    }
}
