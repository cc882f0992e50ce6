using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics;
using Frantics.Core;
using Frantics.Cust;
using Frantics.UIServer;
using GalvoNor;
using Host.Scenes;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The host's hand on the pad in the TV's menus (--pad ACT[@Level],...): each act once, in order, a second
    /// after the level's scene is loaded (or as soon as the options open), pressing the pad's buttons that the
    /// menus read and selecting, moving and submitting their items through the event system, as a player at the
    /// TV would. It says what the screen shows. Acts: pause (the options button opens the options, which pause
    /// the game, and closes them again), options (the volumes down, the switches over, the IP shown), credits,
    /// hotspot, restart, help (the lobby's help, triangle on the selection screens, then cross through its steps).
    /// </summary>
    public class MenuPresser : MonoBehaviour
    {
        /// <summary>Real seconds between two presses (the focus manager ignores keys for a few frames after a window opens).</summary>
        private const float PressGap = 0.5f;

        private List<string> m_Acts;
        private UIOptions m_Options;

        /// <summary>Puts the hand on the boot object, which stays across scene loads.</summary>
        public static void AddTo(Transform core, List<string> acts)
        {
            core.gameObject.AddComponent<MenuPresser>().m_Acts = acts;
        }

        private IEnumerator Start()
        {
            m_Options = UIOptions.Instance;
            foreach (string entry in m_Acts)
            {
                string[] actAndLevel = entry.Split('@');
                yield return new WaitUntil(() => actAndLevel.Length == 1 || SceneManager.GetSceneByName(actAndLevel[1] + "_server").isLoaded);
                yield return new WaitForSecondsRealtime(1f);
                switch (actAndLevel[0])
                {
                    case "pause": yield return Pause(); break;
                    case "options": yield return ChangeOptions(); break;
                    case "credits": yield return Credits(); break;
                    case "hotspot": yield return Hotspot(); break;
                    case "restart": yield return Restart(); break;
                    case "help": yield return Help(); break;
                    default: Debug.LogError("[Host] no pad act " + actAndLevel[0]); break;
                }
            }
        }

        /// <summary>Opens the options (the game pauses), waits, closes them (it goes on), saying the game's time at each step.</summary>
        private IEnumerator Pause()
        {
            yield return OpenOptions();
            float paused = Time.time;
            yield return new WaitForSecondsRealtime(2f);
            Console.WriteLine("[Host] the options are open: " + Time.time.ToString("0.00") + " s of game time, " + (Time.time - paused).ToString("0.00") + " s more than 2 s ago (paused " + TimeManager.Instance.IsPaused + ")");
            Console.WriteLine("[Host] pressing options (close)");
            Engine.PressKey(PS4ControllerMap.BUTTON_OPTIONS);
            yield return new WaitForSecondsRealtime(2f);
            Console.WriteLine("[Host] the options are closed: " + Time.time.ToString("0.00") + " s of game time, " + (Time.time - paused).ToString("0.00") + " s more (paused " + TimeManager.Instance.IsPaused + ")");
        }

        /// <summary>Music down two steps, effects one, voices three; subtitles, quick play and the tutorial mode switched; the IP shown; closed with circle.</summary>
        private IEnumerator ChangeOptions()
        {
            yield return OpenOptions();
            yield return Move("m_MusicSlider", MoveDirection.Left, 2);
            yield return Move("m_SFXSlider", MoveDirection.Left, 1);
            yield return Move("m_VOSlider", MoveDirection.Left, 3);
            foreach (string item in new[] { "m_SubtitlesToggle", "m_QuickPlayToggle", "m_TutorialToggle", "m_ShowIPButton" })
            {
                yield return Submit(item);
            }
            Console.WriteLine("[Host] now the options show: " + Shown());
            yield return Close();
        }

        private IEnumerator Credits()
        {
            yield return OpenOptions();
            yield return Submit("m_CreditsButton");
            yield return new WaitForSecondsRealtime(3f);
            Console.WriteLine("[Host] the credits roll: " + string.Join(", ", UICredits.Instance.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t.Length > 0)));
            Console.WriteLine("[Host] pressing cross (skip the credits)");
            Engine.PressKey(PS4ControllerMap.BUTTON_X);
            yield return new WaitForSecondsRealtime(PressGap);
            yield return Close();
        }

        /// <summary>The hotspot dialog from the options: yes on its state page, yes on its confirmation.</summary>
        private IEnumerator Hotspot()
        {
            yield return OpenOptions();
            yield return Submit("m_HotspotButton");
            UIHotspotSetup setup = UIHotspotSetup.Instance;
            for (int page = 0; page < 2; page++)
            {
                Console.WriteLine("[Host] the hotspot dialog says: " + setup.Get<TMP_Text>("m_MessageText").text);
                Press(setup.transform.Find("YesButton").gameObject, "yes");
                yield return new WaitForSecondsRealtime(PressGap);
            }
            if (m_Options.IsVisible)
            {
                yield return Close();
            }
        }

        private IEnumerator Restart()
        {
            yield return OpenOptions();
            yield return Submit("m_RestartButton");
        }

        /// <summary>Triangle on the lobby's selection screens opens the help; cross goes on a step every two seconds until it closes.</summary>
        private IEnumerator Help()
        {
            CustSceneContext cust = null;
            yield return new WaitUntil(() => (cust = SceneLoader.Instance.ActiveServerContext as CustSceneContext) != null
                && cust.CustServerUI != null && cust.CustServerUI.IsPickerVisible);
            yield return new WaitForSecondsRealtime(1f);
            Console.WriteLine("[Host] pressing triangle (help)");
            Engine.PressKey(PS4ControllerMap.BUTTON_TRIANGLE);
            UIHelp help = cust.CustServerUI.UIHelp;
            yield return new WaitForSecondsRealtime(PressGap);
            while (help.IsVisible)
            {
                yield return new WaitForSecondsRealtime(2f);
                Console.WriteLine("[Host] the help shows step " + help.Get<int>("m_CurrentStep") + " (video playing " + help.GetComponentInChildren<UnityEngine.Video.VideoPlayer>().isPlaying
                    + ", mixer Menu_Music " + Mixer("Menu_Music") + "); pressing cross");
                Engine.PressKey(PS4ControllerMap.BUTTON_X);
                yield return new WaitForSecondsRealtime(PressGap);
            }
        }

        /// <summary>Presses the options button once the options may open (not while they are locked or a cover is up) and the screen has settled; says what they show.</summary>
        private IEnumerator OpenOptions()
        {
            Func<bool> canOpen = () => !m_Options.DisableOption && !TransitionCover.Instance.IsTransitionCoverShowing && m_Options.CanShowOrHide;
            // A second for the screen that has just come to settle (it takes the focus as it opens).
            yield return new WaitUntil(canOpen);
            yield return new WaitForSecondsRealtime(1f);
            yield return new WaitUntil(canOpen);
            Console.WriteLine("[Host] pressing options (open) at " + Time.time.ToString("0.00") + " s of game time");
            Engine.PressKey(PS4ControllerMap.BUTTON_OPTIONS);
            yield return new WaitForSecondsRealtime(PressGap);
            Console.WriteLine("[Host] the options show: " + Shown());
        }

        /// <summary>Circle closes the options.</summary>
        private IEnumerator Close()
        {
            Console.WriteLine("[Host] pressing circle (close the options)");
            Engine.PressKey(PS4ControllerMap.BUTTON_CIRCLE);
            yield return new WaitForSecondsRealtime(PressGap);
        }

        private IEnumerator Submit(string item)
        {
            Press(m_Options.Get<Selectable>(item).gameObject, item.Substring(2));
            yield return new WaitForSecondsRealtime(PressGap);
        }

        private static void Press(GameObject item, string what)
        {
            PackChooser.Press(item.GetComponent<Selectable>(), what);
        }

        /// <summary>Selects the item and moves the pad's stick the number of times.</summary>
        private IEnumerator Move(string item, MoveDirection direction, int times)
        {
            GameObject go = m_Options.Get<Selectable>(item).gameObject;
            Console.WriteLine("[Host] pressing " + direction.ToString().ToLowerInvariant() + " " + times + "x on " + go.name);
            EventSystem.current.SetSelectedGameObject(go);
            for (int i = 0; i < times; i++)
            {
                ExecuteEvents.Execute(go, new AxisEventData(EventSystem.current) { moveDir = direction }, ExecuteEvents.moveHandler);
                yield return new WaitForSecondsRealtime(PressGap);
            }
        }

        /// <summary>What the options show: the sliders, the switches' labels, the IP panel, and the mixer's levels they set.</summary>
        private string Shown()
        {
            string volumes = string.Join(", ", new[] { "m_MusicSlider:Menu_Music", "m_SFXSlider:Menu_SFX", "m_VOSlider:Menu_VO" }.Select(pair =>
            {
                string[] parts = pair.Split(':');
                return parts[1] + " " + m_Options.Get<Slider>(parts[0]).value.ToString("0.0") + " (" + Mixer(parts[1]) + ")";
            }));
            string switches = string.Join(", ", new[] { "m_SubtitlesToggle", "m_QuickPlayToggle", "m_TutorialToggle" }.Select(item =>
                item.Substring(2) + " " + m_Options.Get<Selectable>(item).GetComponentInChildren<TextMeshProUGUI>().text));
            return volumes + "; " + switches + "; " + m_Options.Get<TMP_Text>("m_IPAddressText").text + " (shown " + m_Options.Get<GameObject>("m_IPPanel").activeSelf + ")";
        }

        private string Mixer(string parameter)
        {
            float db;
            UIOptions.Instance.Get<AudioMixer>("m_AudioMixer").GetFloat(parameter, out db);
            return db.ToString("0.0") + " dB";
        }
    }
}
