using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using UnityEngine;

namespace Frantics.Wrapper
{
    /// <summary>
    /// The catalogue of every minigame. Its position in m_gamesToPlay is the id stored in a byte.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(menuName = "Game rules/EnabledGames")]
    public class EnabledGames : ScriptableObject
    {
        [SerializeField]
        private MiniGame[] m_gamesToPlay;

        [SerializeField]
        private string m_debugLevelName;

        private static EnabledGames m_Instance;

        public MiniGame[] GamesToPlay { get { return m_gamesToPlay; } }

        public string DebugLevelName
        {
            get { return m_debugLevelName; }
            set { m_debugLevelName = value; }
        }

        /// <summary>
        /// Used by the editor utility (conditional compilation)
        /// </summary>
        /// <returns></returns>
        public static string DefaultAssetPath()
        {
            return "Assets/Resources/Rules/EnabledGames.asset";
        }

        public static bool AreReady
        {
            get
            {
                // This loads the resource again on every call and does not look at the cached
                // Instance.
                var loadedEnabledGames = Resources.Load<EnabledGames>("Rules/EnabledGames");
                return loadedEnabledGames != null && loadedEnabledGames.GamesToPlay != null;
            }
        }

        public static EnabledGames LoadDefaultRules()
        {
            var unsafeEnabledGames = Resources.Load<EnabledGames>("Rules/EnabledGames");
            return unsafeEnabledGames;
        }

        public static EnabledGames Instance
        {
            get
            {
                if(m_Instance == null)
                {
                    // Works on a runtime copy, so changes made in play are not written back to the
                    // asset file.
                    m_Instance = Instantiate(LoadDefaultRules()); //mutable, you can change it without altering the resources file. Allow for both singleplayer (no servers) and server spetups
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Minigames index can be needed.
        /// </summary>
        /// <param name="levelName">Name of the level</param>
        /// <returns></returns>
        public MiniGame GetGameByLevelName(string levelName)
        {
            // Returns a default MiniGame whose levelName is null when nothing matches; check
            // IsValid on the result.
            return m_gamesToPlay.FirstOrDefault(mg => mg.levelName == levelName);
        }

        /// <summary>
        /// Will return the ids of the games that aren't disabled
        /// </summary>
        /// <returns></returns>
        public byte[] GetEnabledMinigamesIds()
        {
            int n = m_gamesToPlay.Length;
            System.Collections.Generic.List<byte> res = new System.Collections.Generic.List<byte>();

            for(int i = 0; i < n; i++)
            {
                if(!m_gamesToPlay[i].disabled)
                {
                    // Ids are stored as bytes, so only the first 256 games can be given an id
                    // correctly.
                    res.Add((byte)i); //je serais curieux de voir l'idee miracle pour contenir un token loin en dehors des minigames sans faire encore plus hacky
                }
            }

            return res.ToArray();
        }

        public MiniGame GetMinigame(byte id)
        {
            // A byte is never negative, so only the upper bound matters here. An out-of-range id
            // gives a default MiniGame that fails IsValid.
            if(id < 0 || id >= m_gamesToPlay.Length)
            {
                D.CoreError("game id " + id + " is not valid! Returning default(MiniGame)");
                return new MiniGame();
            }
            else
            {
                return m_gamesToPlay[id];
            }
        }

        public MiniGame GetMinigame(string levelName)
        {
            return GetMinigame(GetMinigameIndex(levelName));
        }

        /// <summary>
        /// Asking wrong level name is an error
        /// </summary>
        /// <param name="levelName"></param>
        /// <returns></returns>
        public byte GetMinigameIndex(string levelName)
        {
            int res = System.Array.FindIndex(m_gamesToPlay, (m) => m.levelName == levelName);
            if(res < 0)
            {
                D.CoreError("Asking for level that's not present in available games: " + levelName);
                // 255 marks a missing level; GetMinigame then treats it as out of range unless
                // there are more than 255 games.
                res = 255;
            }
            return (byte)res;
        }

        /// <summary>
        /// Will return the string of the games that aren't disabled (Without Auction or Intermezzo )
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllProperMinigames()
        {
            var gameCount = m_gamesToPlay.Length;
            var res = new List<string>();

            for (var i = 0; i < gameCount; i++)
            {
                // Keeps only enabled entries of type Minigame.
                if (!m_gamesToPlay[i].disabled && m_gamesToPlay[i].GameType == GameType.Minigame)
                {
                    res.Add(m_gamesToPlay[i].levelName);
                }
            }

            return res;
        }

        public string GetDebugLevelName()
        {
            return m_debugLevelName;
        }

        /// <summary>
        /// Add a minigame in the list (for Editor call).
        /// </summary>
        /// <param name="minigame"></param>
        public void AddMiniGame(MiniGame minigame)
        {
            // The array is rebuilt each time because arrays have a fixed length.
            List<MiniGame> tempList = m_gamesToPlay.ToList();
            tempList.Add(minigame);

            m_gamesToPlay = tempList.ToArray();
        }
    }
}
