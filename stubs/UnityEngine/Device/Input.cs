// Stand-in for the engine's Input (UnityEngine): a device with nothing pressed, no finger on the screen and the phone
// resting upright (gravity (0,-1,0)); nothing on this machine drives it.
using System;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Gyroscope s_Gyro = new Gyroscope();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector3 acceleration { get { return new Vector3(0f, -1f, 0f); } }
        public static Gyroscope gyro { get { return s_Gyro; } }

        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static float GetAxis(string axisName) { return 0f; }

        public static bool GetButtonDown(string buttonName) { return false; }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }

        public static bool GetMouseButtonDown(int button) { return false; }
    }

    /// <summary>The device's gyroscope, at rest.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; } = 0.0166f;
        public Vector3 gravity { get { return new Vector3(0f, -1f, 0f); } }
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
