// Stand-in for the engine's Input (UnityEngine): reads the stand-in device (UnityEngine.StandIn.DeviceInput), which by
// default has nothing pressed, no touches and a gyroscope at rest.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Gyroscope s_Gyro = new Gyroscope();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get { return DeviceInput.MousePosition; } }
        public static Vector3 acceleration { get { return DeviceInput.Acceleration; } }
        public static Gyroscope gyro { get { return s_Gyro; } }

        public static int touchCount { get { lock (DeviceInput.Touches) { return DeviceInput.Touches.Count; } } }
        public static Touch[] touches { get { lock (DeviceInput.Touches) { return DeviceInput.Touches.ToArray(); } } }

        public static Touch GetTouch(int index)
        {
            lock (DeviceInput.Touches)
            {
                if (index < 0 || index >= DeviceInput.Touches.Count)
                {
                    throw new ArgumentException("Index out of bounds.");
                }
                return DeviceInput.Touches[index];
            }
        }

        public static float GetAxis(string axisName) { return DeviceInput.Axis(axisName); }

        public static bool GetButtonDown(string buttonName) { return DeviceInput.IsDown(buttonName); }

        public static bool GetKey(KeyCode key) { return DeviceInput.IsHeld(KeyName(key)); }
        public static bool GetKey(string name) { return DeviceInput.IsHeld(name); }
        public static bool GetKeyDown(KeyCode key) { return DeviceInput.IsDown(KeyName(key)); }
        public static bool GetKeyDown(string name) { return DeviceInput.IsDown(name); }

        public static bool GetMouseButtonDown(int button) { return DeviceInput.IsDown("mouse " + button); }

        /// <summary>The engine's name of a key ("a", "space", "left shift", "[+]", "f1", ...).</summary>
        internal static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Return: return "return";
                case KeyCode.Escape: return "escape";
                case KeyCode.Space: return "space";
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.KeypadPlus: return "[+]";
                case KeyCode.KeypadMinus: return "[-]";
                case KeyCode.KeypadMultiply: return "[*]";
                case KeyCode.KeypadEnter: return "enter";
                case KeyCode.Keypad0: return "[0]";
            }
            int code = (int)key;
            // Letters 'a'..'z' and digits '0'..'9' are their own characters; F1..F15 are 282..296.
            if ((code >= 'a' && code <= 'z') || (code >= '0' && code <= '9')) return ((char)code).ToString();
            if (code >= 282 && code <= 296) return "f" + (code - 282 + 1);
            return key.ToString().ToLowerInvariant();
        }
    }

    /// <summary>The device's gyroscope: at rest unless the host sets DeviceInput's values.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; } = 0.0166f;
        public Vector3 gravity { get { return DeviceInput.Gravity; } }
        public Vector3 userAcceleration { get { return DeviceInput.UserAcceleration; } }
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
