/*
 * Holds one player's identity, look, scores and boosts as a component, and turns changes into
 * OnPlayerDataUpdated events. Property setters and mutating methods only set a flag through
 * NotifyOfUpdate. Update then raises one event carrying this instance and clears the flag, so
 * several changes made between two Update runs reach listeners together. Public fields such as
 * InGame, CurrentBoost, Guid and Statistics change without setting that flag. A
 * RestartFullGameEvent listener, added in Awake, resets per-game progress but keeps the avatar,
 * name, lives and AI status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Core
{
    /// <summary>
    /// A type that contains all relevant information about a player.
    /// </summary>
    /// <example>
    /// <code>
    /// var playerData = new PlayerData();
    /// playerData.CustomizationValues = MyNetworkManager.Instance.LocalPlayerData.CustomizationValues;
    /// </code>
    /// </example>
    public class PlayerData : BaseGameObject
    {
        /// <summary>
        /// Key sent with each OnPlayerDataUpdated and passed to Statistics.Init on a full restart.
        /// </summary>
        public string Guid;

        public float AddedToServerTime;

        public int BuildNumber;

        public PlayerStatistics Statistics = new PlayerStatistics();

        private bool m_IsAI;
        private bool m_IsDisconnected;

        /// <summary>
        /// Plain field: changing it does not flag an update, yet it feeds IsControlledByAI.
        /// </summary>
        public bool InGame;

        public string[] LoadedLevels;

        public List<Frantics.Avatars.AvatarProps> Props = new List<Avatars.AvatarProps>();

        /// <summary>
        /// Starts at NO_AVATAR_ID (-1), for which the Avatar property returns null without a
        /// lookup.
        /// </summary>
        private int m_avatarId = NO_AVATAR_ID;
        public const int NO_AVATAR_ID = -1;
        public Frantics.Avatars.AvatarCustomizeOptions[] CustomizationValues;

        private int m_ColorId = NO_COLOR_ID;

        public const int NO_COLOR_ID = -1;
        private Color m_AvatarColor = Color.gray; // Must not be transparent, otherwise the default player colors are used.
        private Color m_UIColor = Color.gray; // Must not be transparent, otherwise the default player colors are used.
        private Color m_SecondaryUIColor = Color.gray; // Must not be transparent, otherwise the default player colors are used.
        private Texture2D m_AvatarPhoto;
        private string m_PlayerName;
        private int m_NumberOfLives = 0;

        // Boosts
        private List<Boosts.BoostType> m_OwnBoosts = new List<global::Frantics.Boosts.BoostType>();

        // Keep track of this player's points (1st round). This information will be used to display a graph highlighting the peaks of this player comparing to the past one.
        private Dictionary<int, int> m_PersistantPointsPerRound = new Dictionary<int, int>();
        private const int DEFAULT_COINS_COUNT = 0;
        private int m_Coins = DEFAULT_COINS_COUNT;

        // Demo mode constructor needs to be parameterless!
        public PlayerData()
        {
        }

        public bool IsAI
        {
            get
            {
                return m_IsAI;
            }
            // Like the other setters here, this stores the value and only flags the change;
            // listeners hear of it when Update next runs, even if the value did not change.
            set
            {
                m_IsAI = value;
                NotifyOfUpdate();
            }
        }

        public bool IsDisconnected
        {
            get
            {
                return m_IsDisconnected;
            }
            set
            {
                m_IsDisconnected = value;
                NotifyOfUpdate();
            }
        }

        public int AvatarId
        {
            get
            {
                return m_avatarId;
            }
            set
            {
                m_avatarId = value;
                NotifyOfUpdate();
            }
        }

        public int ColorId
        {
            get
            {
                return m_ColorId;
            }
            set
            {
                m_ColorId = value;
                NotifyOfUpdate();
            }
        }

        public Color AvatarColor {
            get
            {
                return m_AvatarColor;
            }
            set
            {
                m_AvatarColor = value;
                NotifyOfUpdate();
            }
        }

        public Color UIColor
        {
            get
            {
                return m_UIColor;
            }
            set
            {
                m_UIColor = value;
                NotifyOfUpdate();
            }
        }

        public Color UISecondaryColor
        {
            get
            {
                return m_SecondaryUIColor;
            }
            set
            {
                m_SecondaryUIColor = value;
                NotifyOfUpdate();
            }
        }

        public Texture2D AvatarPhoto
        {
            get
            {
                return m_AvatarPhoto;
            }
            set
            {
                m_AvatarPhoto = value;
                NotifyOfUpdate();
            }
        }

        public Boosts.BoostType CurrentBoost;


        public Avatars.AvatarInfo Avatar
        {
            get
            {
                // Each read looks the avatar up again through AvatarDistributor; -1 short-circuits
                // to null.
                if (AvatarId == NO_AVATAR_ID)
                    return null;

                return AvatarDistributor.Instance.GetAvatarFromId(AvatarId);
            }
        }

        public string PlayerName
        {
            get
            {
                string alteredPlayerName = m_PlayerName;
                // Only the returned copy is altered when Arabic is active; m_PlayerName keeps the
                // raw value, while callers such as SetLocalAvatarId and ToString see the corrected
                // text.
                if (LansaRex.BelmeLix.NapLoc.Instance.IsArabic)
                {
                    alteredPlayerName = EasyAlphabetArabic.EasyArabicCore.CorrectTextMeshPro(alteredPlayerName, 0, false);
                }
                return alteredPlayerName;
            }
            set
            {
                m_PlayerName = value;
                NotifyOfUpdate();
            }
        }

        /// <summary>
        /// Returns the live list: adding to it directly skips the update flag, which AddBoost and
        /// ClearBoosts set.
        /// </summary>
        public List<Boosts.BoostType> OwnBoosts
        {
            get
            {
                return m_OwnBoosts;
            }
        }

        public void ClearBoosts()
        {
            m_OwnBoosts.Clear();
            NotifyOfUpdate();
        }

        /// <summary>
        /// Duplicates are kept, so adding the same type twice gives two entries.
        /// </summary>
        public void AddBoost(Boosts.BoostType type)
        {
            m_OwnBoosts.Add(type);
            NotifyOfUpdate();
        }

        public int NumberOfLives
        {
            get
            {
                return m_NumberOfLives;
            }
            set
            {
                m_NumberOfLives = value;
                NotifyOfUpdate();
            }
        }

        public int CoinsCount
        {
            get
            {
                return m_Coins;
            }
            set
            {
                m_Coins = value;
                NotifyOfUpdate();
            }
        }

        private int m_PointsCount = 0;

        public int PointsCount
        {
            get
            {
                return m_PointsCount;
            }
            set
            {
                m_PointsCount = value;
                NotifyOfUpdate();
            }
        }

        private int m_CrownsCount = 0;
        
        public int CrownsCount
        {
            get
            {
                return m_CrownsCount;
            }
            set
            {
                m_CrownsCount = value;
                NotifyOfUpdate();
            }
        }

        private int m_CrownsInLastLevel = 0;

        public int CrownsInLastLevel
        {
            get
            {
                return m_CrownsInLastLevel;
            }
            set
            {
                m_CrownsInLastLevel = value;
                NotifyOfUpdate();
            }
        }

        /// <summary>
        /// Changing the returned dictionary directly does not flag an update; assigning a new one
        /// or calling SetPersistantRoundPointsForID does.
        /// </summary>
        public Dictionary<int, int> PersistantPointsPerRound
        {
            get
            {
                return m_PersistantPointsPerRound;
            }
            set
            {
                m_PersistantPointsPerRound = value;
                NotifyOfUpdate();
            }
        }

        /// <summary>
        /// Overwrites an existing round instead of throwing on a duplicate key as Dictionary.Add
        /// would; e.g. setting round 1 to 5 and then to 8 leaves {1: 8}.
        /// </summary>
        public void SetPersistantRoundPointsForID(int round, int points)
        {
            if (m_PersistantPointsPerRound.ContainsKey(round))
            {
                m_PersistantPointsPerRound[round] = points;
            }
            else
            {
                m_PersistantPointsPerRound.Add(round, points);
            }
            NotifyOfUpdate();
        }

        /// <summary>
        /// Clears the round points and zeroes PointsCount but leaves crowns, coins and boosts as
        /// they are.
        /// </summary>
        public void ResetLevelData()
        {
            m_PersistantPointsPerRound.Clear();
            PointsCount = 0;
            NotifyOfUpdate();
        }

        private byte[] m_photoData;

        public byte[] PhotoData
        {
            get
            {
                return m_photoData;
            }
            set
            {
                // Empty arrays are ignored and leave the previous photo and bytes in place;
                // non-empty ones are decoded into AvatarPhoto.
                if (value.Length > 0)
                {
                    CreatePlayerImage(value);
                    NotifyOfUpdate();
                }
            }
        }

        /// <summary>
        /// Stores the raw bytes first, then decodes them with Texture2D.LoadImage, which replaces
        /// the 256x256 starting size with the decoded image's size. The new texture becomes
        /// AvatarPhoto even if decoding fails; the returned bool is LoadImage's success result.
        /// </summary>
        public bool CreatePlayerImage(byte[] photoData)
        {
            m_photoData = photoData;
            // need a texture to use for avatar image (can use this for UI as well)
            Texture2D tempTexture = new Texture2D(256, 256);
            tempTexture.name = "PlayerImageTexture";
            bool b = tempTexture.LoadImage(photoData); // colors don't work unless texture is inside array somewhere?
            AvatarPhoto = tempTexture;
            NotifyOfUpdate();
            return b;
        }

        private bool m_ShouldCallUpdate = false;

        private bool m_HasAllData = false;

        /// <summary>
        /// Used to represent and check the correct order of player data existance for AIPlayers and Offline players. It's different being online.
        /// </summary>
        /// <value><c>true</c> if this instance has all data; otherwise, <c>false</c>.</value>
        public bool HasAllData
        {
            get
            {
                return m_HasAllData;
            }

            // Unlike the other setters, this one does not flag an update, so changes to it are not
            // announced.
            set
            {
                m_HasAllData = value;
            }
        }

        /// <summary>
        /// Gets the data for the local player.
        /// </summary>
        public static PlayerData LocalData
        {
            get
            {
                // Null until MyNetworkManager exists, so callers outside a network session must
                // handle null.
                if (MyNetworkManager.Instance != null)
                    return MyNetworkManager.Instance.LocalPlayerData;
                return null;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Subscribes OnGameRestarted so that each full restart clears this player's per-game
            // progress.
            KNEvents.Instance.AddListener<RestartFullGameEvent>(OnGameRestarted);
        }

        private void OnGameRestarted(RestartFullGameEvent e)
        {
            // Statistics is reinitialized with the current Guid; the setters below each flag an
            // update, but they still produce one event at the next Update.
            Statistics.Init(Guid);
            CrownsCount = 0;
            CrownsInLastLevel = 0;
            PointsCount = 0;
            InGame = false;
            ColorId = PlayerData.NO_COLOR_ID;
            // Clears the dictionary in place, so anyone holding a reference to it sees it empty;
            // this call flags nothing, and the setters around it cover that.
            PersistantPointsPerRound.Clear();
            CoinsCount = 0;
            ClearBoosts();
        }


        /// <summary>
        /// Sends this instance itself, not a snapshot, so listeners read the values as they are
        /// while the event is raised.
        /// </summary>
        void Update()
        {
            if (m_ShouldCallUpdate)
            {
                KNEvents.Instance.Raise(new OnPlayerDataUpdated()
                {
                    Guid = this.Guid,
                    Data = this
                });

                m_ShouldCallUpdate = false;
            }
        }

        private void NotifyOfUpdate()
        {
            // Calling this many times before Update still yields one event; e.g. setting
            // PointsCount, CoinsCount and CrownsCount in a row gives a single OnPlayerDataUpdated.
            m_ShouldCallUpdate = true;
        }

        public void SetLocalAvatarId(int avatarId)
        {
            // Ignores NO_AVATAR_ID and the current id. E.g. with AvatarId 3, calling with 3 or -1
            // does nothing; calling with 5 sets AvatarId to 5 and, if the name is empty or "?",
            // names the player after avatar 5's LocalizedName.
            if (avatarId != PlayerData.NO_AVATAR_ID  && this.AvatarId != avatarId)
            {
                AvatarId = avatarId;

                if (string.IsNullOrEmpty(PlayerName) || PlayerName == "?")
                {
                    PlayerName = this.Avatar.LocalizedName;
                }

                NotifyOfUpdate();
            }
        }

        /// <summary>
        /// Missing rounds read as 0, so an unrecorded round and a round with zero points look the
        /// same.
        /// </summary>
        public int GetPersistantPointsForRound(int round)
        {
            if (PersistantPointsPerRound.ContainsKey(round))
                return PersistantPointsPerRound[round];

            return 0;
        }
        
        /// <summary>
        /// Listed in the inspector's context menu; it goes through the CrownsCount setter, so the
        /// change is announced like any other.
        /// </summary>
        [ContextMenu("Give crown")]
        void GiveCrown()
        {
            CrownsCount++;
        }

        public bool IsControlledByAI
        {
            get
            {
                // A disconnected human counts as AI-controlled only during a match: IsDisconnected
                // true with InGame false gives false, while IsAI true gives true in every case.
                return IsAI || (IsDisconnected && InGame);
            }
        }

        override public string ToString()
        {
            // Uses the PlayerName getter, so the logged name carries the Arabic correction when
            // that language is active.
            return "PlayerData"
            + " - PlayerName: " + PlayerName 
            + ", AvatarId: " + AvatarId 
            + ", ColorId: " + ColorId
            + ", IsAI: " + IsAI
            + ", CrownsCount: " + CrownsCount
            + ", PointsCount: " + PointsCount
            + ", CoinsCount: " + CoinsCount
            + ", IsDisconnected: " + IsDisconnected
            + ", IsInGame: " + InGame;
        }
    }
}
