// Stand-in for the engine's Application (UnityEngine): platform facts (a Linux player), paths, reachability (the stand-in device's Wi-Fi),
// Quit (asks the host loop to stop: Engine.QuitRequested), OpenURL (logged), logMessageReceived (raised by Debug).
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static RuntimePlatform s_Platform = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Each process gets a fresh folder under the system temp path, so saved data does not
        /// carry over between runs, while Unity's persistentDataPath stays the same for an
        /// application across launches.
        /// </summary>
        internal static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "run-" + Process.GetCurrentProcess().Id);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return s_Platform; }
        }

        public static bool isMobilePlatform
        {
            get { return s_Platform == RuntimePlatform.Android || s_Platform == RuntimePlatform.IPhonePlayer; }
        }

        public static bool isEditor
        {
            get { return s_Platform == RuntimePlatform.WindowsEditor || s_Platform == RuntimePlatform.OSXEditor || s_Platform == RuntimePlatform.LinuxEditor; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get { return s_PersistentDataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static NetworkReachability internetReachability
        {
            get { return Device.NetworkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void OpenURL(string url)
        {
            // Only writes the URL to the log, where Unity opens it with the system's default
            // handler.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        internal static void ResetState()
        {
            logMessageReceived = null;
        }
    }
}
