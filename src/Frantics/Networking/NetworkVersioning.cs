using UnityEngine;
using UnityEngine.Networking;

namespace Frantics.Networking
{
    /// <summary>
    /// Versioning system to keep track of the evolution of the multiplayer (online character len..) architecture
    /// without breaking the the backward compatibility.
    /// V1 Time 10 JAN 2018 Clean multiplayer architecture without porque character fonctionnality
    /// </summary>
    public class NetworkVersioning
    {
        public const int V1 = 21821;

        public enum ConnectionConfigVersion
        {
            Original = 1, // This is vanilla frantics, with its original ConnectionConfigVersions
            Patch102 = 2, // Ping timeout is lowered from 1.5 to 0.5 seconds
        }

        /// <summary>
        /// Only PingTimeout is changed, in milliseconds: 1500 for Original and 500 for Patch102.
        /// </summary>
        public static void UpdateConnectionConfig(ConnectionConfig c, ConnectionConfigVersion toVersion)
        {
            switch (toVersion)
            {
                case ConnectionConfigVersion.Original:
                    {
                        c.PingTimeout = 1500;
                        break;
                    }
                case ConnectionConfigVersion.Patch102:
                    {
                        c.PingTimeout = 500;
                        break;
                    }
            }
        }

    }
}
