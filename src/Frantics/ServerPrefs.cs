/*
 * Keeps one lazily created set of player settings and counters between sessions by storing it as a
 * single JSON string in PlayerPrefs. The Instance getter builds the object and loads it on first
 * use. The Add and Get methods change only the in-memory play count lists, so those changes reach
 * storage only when Save runs; SaveGameSelection, DeleteGameSelection and ResetAllData call Save
 * themselves. Custom game selections live in a runtime list that JsonUtility skips, and are copied
 * to and from a serialized list of JSON helpers around each save and load.
 */
using Frantics.Boosts;
using GalvoNor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics
{
    /// <summary>
    /// Contains player preferences that will be incremented/modified and stored in between sessions.
    /// </summary>
    [System.Serializable]
    public class ServerPrefs
    {
        /// <summary>
        /// Marked serializable so JsonUtility writes the play count lists that hold it; entries are
        /// looked up by Name and compared by reference when deciding whether to add them.
        /// </summary>
        [System.Serializable]
        public class PlayCountDef
        {
            public string Name;
            public int PlayCount;
        }

        private const string KEY_NAME = "ServerPrefs";

        public const int TUTORIAL_MODE_NEVER = (int)GameSelection.TutorialMode.Off;
        public const int TUTORIAL_MODE_ALWAYS = (int)GameSelection.TutorialMode.On;
        public const int TUTORIAL_MODE_ONLY_FIRST_PACK = (int)GameSelection.TutorialMode.Auto;

        public int GameStartedCount;
        public int CurrentFoxPickIndex; // this is used to increment with each new game, if it reaches the last pick we start from first
        public int FirstTimeEndSlidesShown;         // Determines if the player is seeing the end slides the first time.
        public bool SubtitlesEnabled;

        public List<PlayCountDef> MinigamesPlayCounts = new List<PlayCountDef>();
        public List<PlayCountDef> FoxpicksPlayCounts = new List<PlayCountDef>();
        public List<PlayCountDef> AnimalPlayCounts = new List<PlayCountDef>();

        /// <summary>
        /// These defaults stay in force for any field missing from the stored JSON, because
        /// FromJsonOverwrite only replaces the fields the JSON contains.
        /// </summary>
        public float MusicVolume = 1f;
        public float SFXVolume = 1f;
        public float VOVolume = 1f;
        public int TutorialMode = 2;
        public bool HasSeenCreditsAfterFoxPicks;
        public int UnlockedCustomizationItems;
        public bool ShownHowToWinWithFinal;
        public bool ShownHowToWinWithoutFinal;
        public bool ShownDynamiteTutorial;
        public bool ShowAuctionControlTutorial;
        public bool FastPlay;

        /// <summary>
        /// JsonUtility skips this list; Save and Load carry it through m_CustomGameSelectionsJson
        /// instead.
        /// </summary>
        [NonSerialized]
        public List<GameSelection> CustomGameSelections = new List<GameSelection>();

        [SerializeField]
        private List<GameSelection.GameSelectionJSONHelper> m_CustomGameSelectionsJson = new List<GameSelection.GameSelectionJSONHelper>();        // Serialized version

        private static ServerPrefs m_Instance;
        /// <summary>
        /// Returns an instance of the server preferences loaded from disk.
        /// </summary>
        public static ServerPrefs Instance
        {
            get
            {
                // First access creates the instance and fills it from PlayerPrefs; later calls
                // return the same object.
                if (m_Instance == null)
                {
                    m_Instance = new ServerPrefs();
                    m_Instance.Load();
                }
                return m_Instance;
            }
        }

        public void ResetAllData()
        {
            // Replaces the shared instance with one holding only field defaults and stores it
            // without running Load; any reference to the old object keeps its data.
            m_Instance = new ServerPrefs();
            m_Instance.Save();
        }

        public List<string> GetLeastPlayedFoxPickPack()
        {
            // Returns every recorded name, fewest plays first; OrderBy is stable, so ties keep
            // list order, and packs never played have no entry at all.
            return FoxpicksPlayCounts.OrderBy(x => x.PlayCount).Select(x => x.Name).ToList();
        }

        public void AddPlayCountFoxPick(string pickId)
        {
            if (string.IsNullOrEmpty(pickId))
            {
                D.CoreError("Fox pick id not filled for some fox pick pack");
                return;
            }
            // Gets either the stored entry or a new one with count 0, then increments it and adds
            // it only when absent: a first call for "A" appends A with 1, and a second call raises
            // it to 2 without a duplicate.
            var playCount = GetFoxPicksPlayCount(pickId);
            playCount.PlayCount++;

            if (!FoxpicksPlayCounts.Contains(playCount))
                FoxpicksPlayCounts.Add(playCount);
        }

        public PlayCountDef GetFoxPicksPlayCount(string pickId)
        {
            // A missing name yields a detached entry with count 0 that is not added to the list.
            var playCount = FoxpicksPlayCounts.FirstOrDefault(n => n.Name == pickId);
            playCount = playCount ?? new PlayCountDef { Name = pickId };
            return playCount;
        }

        public void AddMinigamePlayCount(string minigame)
        {
            var playCount = GetMinigamePlayCount(minigame);
            playCount.PlayCount++;

            if (!MinigamesPlayCounts.Contains(playCount))
                MinigamesPlayCounts.Add(playCount);
        }

        public PlayCountDef GetMinigamePlayCount(string minigame)
        {
            var playCount = MinigamesPlayCounts.FirstOrDefault(n => n.Name == minigame);
            playCount = playCount ?? new PlayCountDef { Name = minigame };
            return playCount;
        }

        public void AddAnimalPlayCount(string animal)
        {
            var playCount = GetAnimalPlayCount(animal);
            playCount.PlayCount++;

            if (!AnimalPlayCounts.Contains(playCount))
                AnimalPlayCounts.Add(playCount);
        }

        public PlayCountDef GetAnimalPlayCount(string animal)
        {
            var playCount = AnimalPlayCounts.FirstOrDefault(n => n.Name == animal);
            playCount = playCount ?? new PlayCountDef { Name = animal };
            return playCount;
        }

		public void SaveGameSelection(GameSelection s)
        {
			if (s.CustomId == GameSelection.NO_ID)
            {
                // A new id is one above the highest id in use, or 1 when the list is empty: with
                // ids 1 and 4 stored, the new selection gets 5 and the title "5".
                s.CustomId = (CustomGameSelections.Count > 0 ? CustomGameSelections.Max(sel => sel.CustomId) : 0) + 1;
                s.Title = s.CustomId.ToString();
            }

            var found = CustomGameSelections.FirstOrDefault(sel => sel.CustomId == s.CustomId);
            if (found == null)
            {
                CustomGameSelections.Add(s);
            }
            else
            {
				CustomGameSelections[CustomGameSelections.FindIndex(sel => sel.CustomId == s.CustomId)] = s;
            }
            Save();
        }

		public void DeleteGameSelection(GameSelection s)
		{
			if (s.CustomId == GameSelection.NO_ID)
			{
				D.CoreWarning("No custom id defined, nothing to delete");
				return;
			}
			CustomGameSelections.RemoveAll(sel => sel.CustomId == s.CustomId);
            Save();
		}

		private void Load()
        {
            if (PlayerPrefs.HasKey(KEY_NAME) == false)
            {
                SubtitlesEnabled = Frantics.FranticsSettings.FlowConfig.SubtitlesInitiallyEnabled;
                return;
            }
            else
            {
                JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(KEY_NAME), this);
            }

			// Only reached when stored data exists; on first run the list keeps its empty
			// initializer, and SubtitlesEnabled takes the settings default instead.
			CustomGameSelections = m_CustomGameSelectionsJson.Select(GameSelection.FromJson).ToList();        // Only deserialize the json when needed!
        }

        public void Save()
        {
            // Must run before ToJson, or the stored helpers would still hold the selections from
            // the previous save or load.
            m_CustomGameSelectionsJson = CustomGameSelections.Select(s => s.ToJson()).ToList();        // Server serialized version based on current state

            var json = JsonUtility.ToJson(this);
            D.CoreLog("Saving:" + json);
            PlayerPrefs.SetString(KEY_NAME, json);
            PlayerPrefs.Save();
        }
    }
}
