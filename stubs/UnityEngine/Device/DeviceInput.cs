// Stand-in state for the engine's device input (UnityEngine.StandIn): what the console host's "device" reports through
// Input. By default nothing is pressed, no finger touches the screen and the phone rests upright (gravity (0,-1,0)).
// The host may set it; keys and buttons pressed with Press/Release count as "down"/"up" until EndFrame.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class DeviceInput
    {
        static readonly object s_Lock = new object();
        static readonly HashSet<string> s_Held = new HashSet<string>();
        static readonly HashSet<string> s_Down = new HashSet<string>();
        static readonly HashSet<string> s_Up = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        /// <summary>Fingers on the screen this frame.</summary>
        public static readonly List<Touch> Touches = new List<Touch>();

        public static Vector3 MousePosition = Vector3.zero;
        public static Vector3 Acceleration = new Vector3(0f, -1f, 0f);
        public static Vector3 Gravity = new Vector3(0f, -1f, 0f);
        public static Vector3 UserAcceleration = Vector3.zero;
        /// <summary>Presses a key, mouse button ("mouse 0") or virtual button by the name Input knows it by.</summary>
        public static void Press(string name)
        {
            lock (s_Lock)
            {
                if (s_Held.Add(name)) s_Down.Add(name);
            }
        }

        public static void Release(string name)
        {
            lock (s_Lock)
            {
                if (s_Held.Remove(name)) s_Up.Add(name);
            }
        }

        public static void Press(KeyCode key) { Press(Input.KeyName(key)); }
        public static void Release(KeyCode key) { Release(Input.KeyName(key)); }

        /// <summary>Called by the host after each frame: "down" and "up" last one frame.</summary>
        public static void EndFrame()
        {
            lock (s_Lock)
            {
                s_Down.Clear();
                s_Up.Clear();
            }
        }

        internal static bool IsHeld(string name) { lock (s_Lock) { return s_Held.Contains(name); } }
        internal static bool IsDown(string name) { lock (s_Lock) { return s_Down.Contains(name); } }

        internal static float Axis(string name)
        {
            lock (s_Lock)
            {
                float value;
                return s_Axes.TryGetValue(name, out value) ? value : 0f;
            }
        }
    }
}
