// Stand-in for the engine's Input (UnityEngine): the pad's buttons and the keyboard's keys that the host's hand presses (Engine.PressKey) go down
// for one frame; the fingers on the screen and the way the phone is held come from the stand-in device
// (UnityEngine.StandIn.Device), which the host's hand moves. Untouched, nothing is pressed, no finger is on the screen and
// the phone rests upright (gravity (0,-1,0)).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Gyroscope s_Gyro = new Gyroscope();
        static HashSet<string> s_Pressed = new HashSet<string>();
        static HashSet<string> s_Down = new HashSet<string>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get { return Vector3.zero; } }

        /// <summary>The accelerometer of a phone held still or tilted slowly: gravity, in units of g.</summary>
        public static Vector3 acceleration { get { return StandIn.Device.Gravity; } }
        public static Gyroscope gyro { get { return s_Gyro; } }

        public static int touchCount { get { return StandIn.Device.Touches.Count; } }
        public static Touch[] touches { get { return StandIn.Device.Touches.ToArray(); } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= StandIn.Device.Touches.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return StandIn.Device.Touches[index];
        }

        public static float GetAxis(string axisName) { return 0f; }

        public static bool GetButtonDown(string buttonName) { return false; }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        /// <summary>A key is down under its name, as the engine names keys ("f9" for KeyCode.F9).</summary>
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString().ToLowerInvariant()); }
        public static bool GetKeyDown(string name) { return s_Down.Contains(name); }

        public static bool GetMouseButtonDown(int button) { return false; }

        /// <summary>Presses a button by the name the game asks for it: it is down during the next frame.</summary>
        internal static void Press(string name) { s_Pressed.Add(name); }

        /// <summary>At a frame's start the buttons pressed since the last one go down, for this frame only.</summary>
        internal static void BeginFrame()
        {
            s_Down = s_Pressed;
            s_Pressed = new HashSet<string>();
        }

        internal static void ReleaseAll()
        {
            s_Pressed.Clear();
            s_Down.Clear();
        }
    }

    /// <summary>The device's gyroscope: the gravity of the stand-in device; the hand never shakes it.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; } = 0.0166f;
        public Vector3 gravity { get { return StandIn.Device.Gravity; } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }
}
