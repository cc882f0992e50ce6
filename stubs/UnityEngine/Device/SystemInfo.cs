// Stand-in for the engine's SystemInfo (UnityEngine): describes this machine; it reports a gyroscope and an
// accelerometer (at rest: see Input) and no vibration motor.
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static bool supportsGyroscope { get { return true; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsVibration { get { return false; } }
        public static string deviceModel { get { return "Console host (" + RuntimeInformation.OSArchitecture + ")"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }

        /// <summary>Megabytes of memory: a fixed 8 GB, so runs do not depend on the machine.</summary>
        public static int systemMemorySize { get { return 8192; } }
    }
}
