/*
 * Detects the running device's OS and approximate physical screen size when constructed, marks it
 * as a tablet when the diagonal exceeds 6.5 inches, and records whether vibration is supported.
 */
namespace Frantics.Core
{
    using UnityEngine;

    public class ClientDevice
    {
        public enum DeviceOSs
        {
            Unknown,
            Android,
            iOS,
        }

        public const float TabletDiagonalInchThreshold = 6.5f;

        public ClientDevice()
        {
            // Pixels divided by dpi give inches. For example, 1080 by 1920 pixels at 400 dpi gives
            // 2.7 by 4.8 inches and a diagonal of about 5.51, which is below the threshold, so the
            // device is not a tablet.
            float screenWidth = Screen.width / Screen.dpi;
            float screenHeight = Screen.height / Screen.dpi;

            DiagonalInches = Mathf.Sqrt((screenWidth * screenWidth) + (screenHeight * screenHeight));
            // Every branch applies the same tablet rule; only DeviceOS differs.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    DeviceOS = DeviceOSs.Android;
                    IsTablet = DiagonalInches > TabletDiagonalInchThreshold;
                    break;

                case RuntimePlatform.IPhonePlayer:
                    DeviceOS = DeviceOSs.iOS;
                    IsTablet = DiagonalInches > TabletDiagonalInchThreshold;
                    break;

                default:
                    DeviceOS = DeviceOSs.Unknown;
                    IsTablet = DiagonalInches > TabletDiagonalInchThreshold;
                    break;
            }

            HaveHapticFeedback = SystemInfo.supportsVibration;
        }

        private static ClientDevice s_Instance;
        private static ClientDevice Instance
        {
            get
            {
                if (s_Instance == null) { s_Instance = new ClientDevice(); }
                return s_Instance;
            }
        }

        public DeviceOSs DeviceOS { get; private set; }
        public bool HaveHapticFeedback { get; private set; }

        public float DiagonalInches { get; private set; }
        public bool IsTablet { get; private set; }
    }
}
