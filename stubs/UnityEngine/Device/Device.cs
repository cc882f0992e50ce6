// Part of the engine stand-in (no engine counterpart): the phone that Input, TouchScreenKeyboard, WebCamTexture,
// Application.internetReachability and the network transport report. The host gives it its cameras and its hand moves it as a
// player's hand would; nothing else writes it. Untouched, no finger is on the screen, the phone rests upright, no keyboard is
// open, it has no camera and the Wi-Fi is on.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class Device
    {
        /// <summary>The fingers on the screen this frame (screen pixels), with their phase.</summary>
        public static readonly List<Touch> Touches = new List<Touch>();

        /// <summary>Gravity in the device's frame, in g: (0,-1,0) held upright, (0,0,-1) lying flat with the screen up.</summary>
        public static Vector3 Gravity = new Vector3(0f, -1f, 0f);

        /// <summary>The device's cameras (WebCamTexture.devices).</summary>
        public static readonly List<WebCamDevice> Cameras = new List<WebCamDevice>();

        /// <summary>The on-screen keyboard a text field opened, until the next one opens.</summary>
        public static TouchScreenKeyboard Keyboard { get; internal set; }

        /// <summary>
        /// The Wi-Fi: while it is off the network is not reachable, every connection of this process breaks and no new one can be made.
        /// </summary>
        public static volatile bool NetworkReachable = true;

        /// <summary>Types the text into the open keyboard and presses its done key.</summary>
        public static void TypeOnKeyboard(string text)
        {
            Keyboard.text = text;
            Keyboard.m_Done = true;
        }
    }
}
