/*
 * Holds the game's scene names as static strings and converts between a common scene name and its
 * server or client variant. The variant is the common name with "_server" or "_client" appended.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GalvoNor;

namespace Frantics
{
    public class EssentialSceneNames
    {
        public static string SCENE_SPLASH = "SplashScreen";
        public static string SCENE_INIT = "InitScene";
        public static string SCENE_WRAPPER = "Walk";
        public static string SCENE_CUSTOMIZATION = "Cust";
        public static string SCENE_FINAL = "Final";
        public static string SCENE_AUCTION = "Auction";

        public static string SCENE_INTERMEZZO_SECRET = "Secret";
        public static string SCENE_INTERMEZZO_PASS = "Pass";
        public static string SCENE_INTERMEZZO_CROWNAUCTION = "AuctionBC";
        public static string SCENE_INTERMEZZO_PRISON = "Prison";
        public static string SCENE_RESULT_SCREEN = "ResultScreen";

        private const string SCENE_SERVER_SUFFIX = "_server";
        private const string SCENE_CLIENT_SUFFIX = "_client";

        public static string GetServerSceneName(string commonName)
        {
            return commonName + SCENE_SERVER_SUFFIX;
        }

        public static string GetClientSceneName(string commonName)
        {
            return commonName + SCENE_CLIENT_SUFFIX;
        }

        public static string GetSceneNameWithoutSuffix(string commonName)
        {
            // Replace removes the suffix wherever it occurs in the name, not only at the end. For
            // example, "Walk_server" and "Walk_client" both become "Walk", and a name without
            // either suffix comes back unchanged.
            return commonName.Replace(SCENE_SERVER_SUFFIX, string.Empty).Replace(SCENE_CLIENT_SUFFIX, string.Empty);
        }
    }

}
