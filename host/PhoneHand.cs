using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace Host
{
    /// <summary>
    /// The phone's hand (`client --hand [ACTS]`), the device's part and no more, like PackChooser on the TV:
    /// a finger on the phone's screen and the hand that holds the phone. Every little while it looks at the
    /// screen and touches one of the controls that show there, through the EventSystem and Input stand-ins
    /// as a player's finger would: it taps a button, holds a button that is held (the action button, a
    /// hold-to-confirm button) and lets it go, swipes across an area that takes swipes, types on the
    /// keyboard a text field opens. It tilts the phone in a slow wander (the gyro's gravity and the
    /// accelerometer), and holds it flat and still while a calibration shows. It never calls the game's
    /// methods or raises its events.
    /// ACTS, comma separated: play (press what shows; the default), and, once each in a minigame, in the
    /// order given: settings (the settings panel's tilt input, gyro calibration and help pages), wifi (the
    /// phone's Wi-Fi goes off for a few seconds and comes back), leave (leave the game from the settings).
    /// `act@Level` does the act in that level instead. Each act waits until the hand has been in the
    /// level for a while.
    /// A level that needs something particular of the hand has an entry in s_Levels.
    /// </summary>
    public class PhoneHand : MonoBehaviour
    {
        #region Per-level entries

        /// <summary>What a level asks of the hand beyond pressing what its screen shows.</summary>
        private class LevelHand
        {
            /// <summary>How long a held button stays pressed, in seconds.</summary>
            public float HoldSeconds = 0.5f;

            /// <summary>The directions the hand swipes in, one at random each time.</summary>
            public Vector2[] Swipes = { Vector2.left, Vector2.right, Vector2.up, Vector2.down };
        }

        /// <summary>The levels that need more than the defaults, by level name.</summary>
        private static readonly Dictionary<string, LevelHand> s_Levels = new Dictionary<string, LevelHand>
        {
            // The lobby's everybody-ready button fills after 2.5 s of holding.
            { "Cust", new LevelHand { HoldSeconds = 3f } },
            // A chair is launched by pulling the launcher back, away from where it should go: up the table.
            { "Chair", new LevelHand { Swipes = new[] { Vector2.down, new Vector2(-0.3f, -1f), new Vector2(0.3f, -1f) } } },
            // The chute opens once the button has been held for the pull duration (ChuRules, 1.5 s).
            { "Chu", new LevelHand { HoldSeconds = 2f } },
            // Hot's speeder drives the vehicle only while it is held.
            { "Hot", new LevelHand { HoldSeconds = 3f } },
            // The bike rides while the action button is held and slows down once it is let go.
            { "Bike", new LevelHand { HoldSeconds = 2f } },
            // Rocket's boosters push while the action button is held.
            { "Rocket", new LevelHand { HoldSeconds = 1.5f } },
            // Prison's pair holds the anvil's rope through the wait and the countdown (PrisonRules: 3 s, then 5 s and 10 s) to share the crowns.
            { "Prison", new LevelHand { HoldSeconds = 20f } },
        };

        private static readonly LevelHand s_Default = new LevelHand();

        #endregion

        /// <summary>Buttons a player at play leaves alone: the settings, leaving, going back, changing what is done.</summary>
        private static readonly string[] s_LeftAlone =
        {
            "ShowSettingsMenu", "ClickedLeaveGame", "DisconnectAndLeaveGame", "LeaveGame", "ClickedGoBack",
            "ClickedEditAnimal", "ClickedEditName", "ClickedEditPhoto", "ShowHowToPlayPanel", "AcceptVersionMismatch",
            "ClickedTermsOfUse", "ClickedPrivacyPolicy",
        };

        private const float SwipeStep = 60f;
        private const int SwipeFrames = 5;
        private const float ActDelay = 5f;

        private readonly Finger m_Finger = new Finger();
        private readonly Random m_Random = new Random(14);
        private HostOptions m_Options;
        private List<string> m_Acts;
        private ClientSceneContext m_Level;
        private float m_LevelSince;
        private GameObject m_LastUsed;
        /// <summary>While not zero, the gravity the phone is held at (still); else it wanders about its rest.</summary>
        private Vector3 m_Held;

        /// <summary>
        /// How the player holds the phone at rest: where the tilt reads level, as a calibration screen's
        /// marker shows it (flat, until a calibration in the settings makes another angle the neutral one).
        /// </summary>
        private static Vector3 Rest
        {
            get { return Quaternion.Inverse(Quaternion.Euler(Frantics.FranticsSettings.FlowConfig.NeutralRotation)) * new Vector3(0f, 0f, -1f); }
        }

        /// <summary>Puts the hand on the phone being booted when the command line asks for one.</summary>
        public static void AddTo(Transform core, HostOptions options)
        {
            if (options.Hand.Count == 0)
            {
                return;
            }
            PhoneHand hand = Scenes.SceneKit.Make<PhoneHand>("HostPhoneHand", core);
            hand.m_Options = options;
            hand.m_Acts = options.Hand.Where(a => a != "play").ToList();
        }

        private void Start()
        {
            Console.WriteLine("[Hand] on the phone: " + string.Join(",", m_Options.Hand));
            StartCoroutine(Play());
        }

        /// <summary>The phone moves in the hand every frame: a slow wander, or flat and still while a calibration shows.</summary>
        private void Update()
        {
            float t = Time.realtimeSinceStartup;
            Vector3 wander = Rest + new Vector3(0.35f * Mathf.Sin(0.9f * t), 0.35f * Mathf.Sin(0.6f * t + 1f), 0f);
            bool calibrating = Object.FindObjectsOfType<Frantics.UI.CalibrationWidget>().Length > 0;
            Device.Gravity = m_Held != Vector3.zero ? m_Held : (calibrating ? Rest : wander.normalized);
        }

        private IEnumerator Play()
        {
            while (true)
            {
                yield return Wait(0.3f + 0.5f * (float)m_Random.NextDouble());
                ClientSceneContext level = Object.FindObjectsOfType<ClientSceneContext>().FirstOrDefault();
                if (level == null)
                {
                    continue;
                }
                if (level != m_Level)
                {
                    m_Level = level;
                    m_LevelSince = Time.realtimeSinceStartup;
                }

                if (m_Acts.Count > 0 && Time.realtimeSinceStartup - m_LevelSince > ActDelay)
                {
                    yield return NextAct(level);
                }
                if (!m_Options.Hand.Contains("play"))
                {
                    continue;
                }

                List<GameObject> controls = Reachable().Where(c => !IsLeftAlone(c)).ToList();
                if (controls.Count > 0)
                {
                    GameObject control = controls[m_Random.Next(controls.Count)];
                    if (control == m_LastUsed && !IsSwipeArea(control))
                    {
                        // Pressed already and still there: a player gives it a moment before pressing again.
                        yield return Wait(2f);
                    }
                    m_LastUsed = control;
                    yield return Use(control, s_Levels.TryGetValue(level.LevelName, out LevelHand entry) ? entry : s_Default);
                }
            }
        }

        #region Looking at the screen

        /// <summary>
        /// The controls a finger can reach: for each graphic that takes touches and shows, the object that
        /// handles a touch on it. A graphic that covers the whole screen hides what is drawn before it.
        /// </summary>
        private static List<GameObject> Reachable()
        {
            List<Graphic> shown = Object.FindObjectsOfType<Graphic>().Where(g => g.raycastTarget && Shows(g.transform)).ToList();
            shown.Sort((a, b) => CompareDrawOrder(a.transform, b.transform));
            int top = Math.Max(0, shown.FindLastIndex(g => g.rectTransform.anchorMin == Vector2.zero && g.rectTransform.anchorMax == Vector2.one));

            List<GameObject> controls = new List<GameObject>();
            for (int i = top; i < shown.Count; i++)
            {
                GameObject go = shown[i].gameObject;
                GameObject handler = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                if (handler != null && !controls.Contains(handler) && handler.GetComponents<Selectable>().All(s => s.IsInteractable()))
                {
                    controls.Add(handler);
                }
            }
            return controls;
        }

        /// <summary>Shown: no canvas above it is off and no canvas group above it is transparent or lets touches through.</summary>
        private static bool Shows(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && (group.alpha <= 0f || !group.blocksRaycasts))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>The engine draws a canvas of higher sorting order later, and within a canvas a child after its parent and a later sibling after an earlier one.</summary>
        private static int CompareDrawOrder(Transform a, Transform b)
        {
            int order = SortingOrder(a).CompareTo(SortingOrder(b));
            if (order != 0)
            {
                return order;
            }
            List<int> pathA = SiblingPath(a);
            List<int> pathB = SiblingPath(b);
            for (int i = 0; i < Math.Min(pathA.Count, pathB.Count); i++)
            {
                if (pathA[i] != pathB[i])
                {
                    return pathA[i].CompareTo(pathB[i]);
                }
            }
            return pathA.Count.CompareTo(pathB.Count);
        }

        /// <summary>The sorting order of the root canvas above it.</summary>
        private static int SortingOrder(Transform t)
        {
            int order = 0;
            for (; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                order = canvas != null ? canvas.sortingOrder : order;
            }
            return order;
        }

        private static List<int> SiblingPath(Transform t)
        {
            List<int> path = new List<int>();
            for (; t != null; t = t.parent)
            {
                path.Insert(0, t.GetSiblingIndex());
            }
            return path;
        }

        /// <summary>A button whose press (its persistent call, as the scene holds it) a player at play leaves alone.</summary>
        private static bool IsLeftAlone(GameObject control)
        {
            Button button = control.GetComponent<Button>();
            return button != null && Enumerable.Range(0, button.onClick.GetPersistentEventCount()).Any(i => s_LeftAlone.Contains(button.onClick.GetPersistentMethodName(i)));
        }

        #endregion

        #region Gestures

        /// <summary>How the finger uses a control: type into a text field; swipe across an area that takes presses but no clicks; hold a button that reacts to being pressed; tap the rest.</summary>
        private IEnumerator Use(GameObject control, LevelHand level)
        {
            if (control.GetComponent<TMP_InputField>() != null)
            {
                yield return Type(control, m_Options.Name);
            }
            else if (IsSwipeArea(control))
            {
                yield return Swipe(control, level.Swipes[m_Random.Next(level.Swipes.Length)], SwipeStep);
            }
            else if (control.GetComponents<MonoBehaviour>().Any(c => c is IPointerDownHandler && !(c is Selectable) && !(c is EventTrigger)))
            {
                yield return Press(control, level.HoldSeconds, "hold");
            }
            else
            {
                yield return Press(control, 0.1f, "tap");
            }
        }

        /// <summary>An area that takes a finger's press and release but no clicks: it is swiped across.</summary>
        private static bool IsSwipeArea(GameObject control)
        {
            EventTrigger area = control.GetComponent<EventTrigger>();
            return area != null && area.triggers.All(e => e.eventID != EventTriggerType.PointerClick);
        }

        private IEnumerator Press(GameObject control, float seconds, string what)
        {
            Console.WriteLine("[Hand] " + what + " " + control.name + " (" + m_Level.LevelName + ")");
            m_Finger.Down(control, ScreenPoint(control));
            yield return Wait(seconds);
            m_Finger.Up();
        }

        /// <summary>The finger goes down on the control and slides a step each frame in the direction, then lifts.</summary>
        private IEnumerator Swipe(GameObject control, Vector2 direction, float step)
        {
            Console.WriteLine("[Hand] swipe " + Direction(direction) + " on " + control.name + " (" + m_Level.LevelName + ")");
            Vector2 at = ScreenPoint(control);
            m_Finger.Down(control, at);
            for (int i = 1; i <= SwipeFrames; i++)
            {
                yield return null;
                m_Finger.Move(at + direction * step * i);
            }
            yield return null;
            m_Finger.Up();
        }

        /// <summary>Taps the field, which opens the keyboard, then types the text and presses done.</summary>
        private IEnumerator Type(GameObject field, string text)
        {
            yield return Press(field, 0.1f, "tap");
            if (Device.Keyboard != null && !Device.Keyboard.done)
            {
                Console.WriteLine("[Hand] types " + text);
                Device.TypeOnKeyboard(text);
            }
        }

        private static string Direction(Vector2 direction)
        {
            return direction == Vector2.left ? "left" : direction == Vector2.right ? "right" : direction == Vector2.up ? "up" : direction == Vector2.down ? "down" : direction.ToString();
        }

        /// <summary>Where a control is on the screen: nothing is laid out, so a canvas maps world x and y to screen pixels.</summary>
        private static Vector2 ScreenPoint(GameObject control)
        {
            return RectTransformUtility.WorldToScreenPoint(null, control.transform.position);
        }

        private IEnumerator Wait(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < end)
            {
                yield return null;
            }
        }

        private void LateUpdate()
        {
            m_Finger.Step();
        }

        #endregion

        #region Acts

        /// <summary>
        /// The next act, when the level suits it: the level it names (`act@Level`), else a minigame.
        /// </summary>
        private IEnumerator NextAct(ClientSceneContext level)
        {
            string[] parts = m_Acts[0].Split('@');
            string act = parts[0];
            bool suits = parts.Length > 1 ? parts[1] == level.LevelName : level.MiniGame.GameType == Frantics.GameType.Minigame;
            if (!suits)
            {
                yield break;
            }
            m_Acts.RemoveAt(0);
            Console.WriteLine("[Hand] act: " + act + " (" + level.LevelName + ")");
            switch (act)
            {
                case "settings":
                    yield return Settings();
                    break;
                case "wifi":
                    yield return WiFiDrop();
                    break;
                case "leave":
                    yield return Leave();
                    break;
                default:
                    Console.WriteLine("[Hand] no such act: " + act);
                    break;
            }
        }

        /// <summary>
        /// The settings panel: the tilt input goes to the accelerometer, then the gyro is calibrated
        /// with the phone held as the player holds it to play (tilted towards the player); the panel
        /// closes.
        /// </summary>
        private IEnumerator Settings()
        {
            yield return UseWhenShown("the settings button", c => Calls(c, "ShowSettingsMenu"));
            yield return UseWhenShown("tilt input", c => IsSetting(c, Frantics.UI.ClientSettingsButton.SettingType.INPUT_TYPE));
            yield return UseWhenShown("accelerometer", c => Calls(c, "EnableAccelerometer"));
            yield return UseWhenShown("back", c => Calls(c, "OpenMainPanel"));
            yield return UseWhenShown("gyro calibration", c => IsSetting(c, Frantics.UI.ClientSettingsButton.SettingType.CALIBRATION));
            yield return UseWhenShown("start calibrating", c => Calls(c, "OpenCalibrationPanel"));
            m_Held = new Vector3(0f, -0.34f, -0.94f);
            yield return UseWhenShown("confirm, holding the phone tilted towards the player", c => c.GetComponent<GyroCalibrationButton>() != null, 3f);
            m_Held = Vector3.zero;
            Console.WriteLine("[Hand] the tilt now reads level with the phone held at gravity " + Rest);
            yield return Wait(3f);
            yield return UseWhenShown("help", c => IsSetting(c, Frantics.UI.ClientSettingsButton.SettingType.HELP));
            for (int page = 0; page < 4; page++)
            {
                yield return Wait(1f);
                Frantics.UIClient.UIClientFirstTimeUse pages = Object.FindObjectOfType<Frantics.UIClient.UIClientFirstTimeUse>();
                if (pages != null)
                {
                    yield return Swipe(pages.gameObject, Vector2.left, 120f);
                }
            }
            // The last page calibrates while the phone is held still, then the panel returns to its main page.
            yield return Wait(6f);
            yield return UseWhenShown("close", c => Calls(c, "ClickedClose"));
        }

        /// <summary>The phone's Wi-Fi goes off for a few seconds: its connection to the TV breaks and can't be made again until it is back.</summary>
        private IEnumerator WiFiDrop()
        {
            Console.WriteLine("[Hand] the phone's Wi-Fi goes off");
            Device.NetworkReachable = false;
            yield return Wait(6f);
            Device.NetworkReachable = true;
            Console.WriteLine("[Hand] the phone's Wi-Fi is back on");
        }

        /// <summary>Leaves the game from the settings panel, confirming on its leave page.</summary>
        private IEnumerator Leave()
        {
            yield return UseWhenShown("the settings button", c => Calls(c, "ShowSettingsMenu"));
            yield return UseWhenShown("leave the game", c => IsSetting(c, Frantics.UI.ClientSettingsButton.SettingType.DISCONNECT));
            yield return UseWhenShown("yes, leave", c => Calls(c, "ClickedLeaveGame"));
            m_Options.Hand.Remove("play");
        }

        /// <summary>Waits (a while at most) for a control of that kind to show, then uses it: held for the given seconds, else as Use does.</summary>
        private IEnumerator UseWhenShown(string what, Func<GameObject, bool> which, float holdSeconds = 0f)
        {
            float end = Time.realtimeSinceStartup + 10f;
            GameObject control = null;
            while (control == null && Time.realtimeSinceStartup < end)
            {
                control = Reachable().FirstOrDefault(which);
                yield return null;
            }
            if (control == null)
            {
                Console.WriteLine("[Hand] no " + what + " shows");
                yield break;
            }
            yield return holdSeconds > 0f ? Press(control, holdSeconds, "hold " + what + ":") : Use(control, s_Default);
        }

        /// <summary>A button whose click calls the method (a persistent call of the scene).</summary>
        private static bool Calls(GameObject control, string method)
        {
            Button button = control.GetComponent<Button>();
            return button != null && Enumerable.Range(0, button.onClick.GetPersistentEventCount()).Any(i => button.onClick.GetPersistentMethodName(i) == method);
        }

        private static bool IsSetting(GameObject control, Frantics.UI.ClientSettingsButton.SettingType type)
        {
            Frantics.UI.ClientSettingsButton setting = control.GetComponent<Frantics.UI.ClientSettingsButton>();
            return setting != null && setting.Type == type;
        }

        #endregion

        /// <summary>
        /// The finger on the screen: the touch that Input reports (finger 0), and the pointer events the
        /// engine's input module sends for it to the object under it: down to the first handler up from
        /// that object, up to the one pressed, and a click when the finger is lifted over what it pressed.
        /// </summary>
        private sealed class Finger
        {
            private PointerEventData m_Data;
            private GameObject m_Over;
            private GameObject m_Pressed;
            private int m_TouchedFrame;

            /// <summary>
            /// At the end of each frame: a touch the finger set in an earlier frame (so the game's scripts read it
            /// once, in this frame's Update) moves on: one that began or moved stays still, one that ended goes.
            /// </summary>
            public void Step()
            {
                if (m_TouchedFrame == Time.frameCount)
                {
                    return;
                }
                List<Touch> touches = Device.Touches;
                for (int i = touches.Count - 1; i >= 0; i--)
                {
                    Touch touch = touches[i];
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        touches.RemoveAt(i);
                    }
                    else
                    {
                        touch.phase = TouchPhase.Stationary;
                        touches[i] = touch;
                    }
                }
            }

            public void Down(GameObject over, Vector2 at)
            {
                Touch(at, TouchPhase.Began);
                m_Over = over;
                m_Data = new PointerEventData(EventSystem.current)
                {
                    pointerId = 0, position = at, pressPosition = at, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime,
                    pointerPressRaycast = new RaycastResult { gameObject = over },
                };
                m_Pressed = ExecuteEvents.ExecuteHierarchy(over, m_Data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }

            public void Move(Vector2 to)
            {
                m_Data.delta = to - m_Data.position;
                m_Data.position = to;
                Touch(to, TouchPhase.Moved);
            }

            public void Up()
            {
                Touch(m_Data.position, TouchPhase.Ended);
                if (m_Pressed != null)
                {
                    ExecuteEvents.Execute(m_Pressed, m_Data, ExecuteEvents.pointerUpHandler);
                    if (m_Data.eligibleForClick && ExecuteEvents.GetEventHandler<IPointerClickHandler>(m_Over) == m_Pressed)
                    {
                        ExecuteEvents.Execute(m_Pressed, m_Data, ExecuteEvents.pointerClickHandler);
                    }
                }
                m_Data = null;
                m_Pressed = null;
            }

            private void Touch(Vector2 at, TouchPhase phase)
            {
                m_TouchedFrame = Time.frameCount;
                Device.Touches.Clear();
                Device.Touches.Add(new Touch { fingerId = 0, position = at, phase = phase });
            }
        }
    }
}
