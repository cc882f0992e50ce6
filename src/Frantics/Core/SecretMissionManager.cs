using System;
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using UnityEngine;

namespace Frantics.Core
{
    /// <summary>
    /// The secret missions that the fox hands a player during the Secret intermezzo, for the next
    /// game. The types are enabled per game selection (GameSelection.SecretAvailableMissions) and
    /// described in SecretRules (Missions, GameSpecificMissions); the client state carries the
    /// chosen type as its int value.
    /// The mission of the session waits here (on the boot object) for its game's result: when that
    /// game enters its result, the mission is judged from the players' points and statistics, and
    /// an accomplished one earns the receiver its crowns.
    /// </summary>
    public class SecretMissionManager : BaseGameObject
    {
        #region Nested types
        public enum SecretMissionTypes
        {
            FINISH_3RD,
            GAME_SPECIFIC,
            GET_MOST_COINS,
            MAKE_OTHER_NOT_WIN,
            MAKE_OTHER_WIN,
        }

        /// <summary>
        /// One mission as set up in the rules. MessageText is a localisation key: for GAME_SPECIFIC
        /// the next game's name is appended to it ("_" + name in capitals), for the others the target
        /// player's animal name is inserted into it.
        /// </summary>
        [Serializable]
        public class SecretMissionDefinition
        {
            public SecretMissionTypes Type;
            public bool Active = true;
            public bool ValidForThreePlayers = true;
            public string MessageText;
            public bool ShowImage = true;
        }

        /// <summary>
        /// Marks a game for which a game-specific mission exists, by its level name.
        /// </summary>
        [Serializable]
        public class SecretMissionSpecific
        {
            public string GameName;
        }
        #endregion

        #region Fields

        private static SecretMissionManager m_Instance = null;

        [SerializeField, Tooltip("Crowns an accomplished mission earns its receiver")]
        private int m_CrownsReward = 1;

        private string m_ReceiverGuid;
        private string m_TargetGuid;
        private SecretMissionTypes m_MissionType;
        private string m_LevelName;

        #endregion

        #region Properties

        public static SecretMissionManager Instance
        {
            get { return m_Instance; }
        }

        public bool HasMission
        {
            get { return !string.IsNullOrEmpty(m_ReceiverGuid); }
        }

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            m_Instance = this;

            KNEvents.Instance.AddListener<GameplayEnterResultEvent>(OnGameplayEnterResult);
            KNEvents.Instance.AddListener<RestartFullGameEvent>(OnRestartFullGame);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<GameplayEnterResultEvent>(OnGameplayEnterResult);
            KNEvents.Instance.RemoveListener<RestartFullGameEvent>(OnRestartFullGame);

            if (m_Instance == this)
            {
                m_Instance = null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The receiver's mission for the game levelName (about the target player for the
        /// MAKE_OTHER_ missions); it replaces any mission not judged yet.
        /// </summary>
        public void AssignMission(string receiverGuid, string targetGuid, SecretMissionTypes missionType, string levelName)
        {
            m_ReceiverGuid = receiverGuid;
            m_TargetGuid = targetGuid;
            m_MissionType = missionType;
            m_LevelName = levelName;

            D.CoreLog("SecretMissionManager: " + receiverGuid + " has the secret mission " + missionType + " in " + levelName
                + (targetGuid != receiverGuid ? " about " + targetGuid : string.Empty));
        }

        public void ClearMission()
        {
            m_ReceiverGuid = null;
            m_TargetGuid = null;
            m_LevelName = null;
        }

        /// <summary>
        /// Whether the mission is accomplished by the players' points and statistics of the game
        /// (the game's winners are the players with the most points).
        /// </summary>
        private bool IsAccomplished(List<PlayerData> players)
        {
            PlayerData receiver = players.FirstOrDefault(p => p.Guid == m_ReceiverGuid);
            if (receiver == null)
            {
                return false;
            }

            List<string> winners = ScoringManager.Instance.GetWinningPlayerIndexes(players).Select(i => players[i].Guid).ToList();
            List<PlayerStatistics> statistics = players.Select(p => p.Statistics).ToList();

            switch (m_MissionType)
            {
                case SecretMissionTypes.FINISH_3RD:
                    return players.Count(p => p.PointsCount > receiver.PointsCount) == 2;
                case SecretMissionTypes.GAME_SPECIFIC:
                    return PlayerStatistics.GetPlayersWithExtremeValue(PlayerStatisticsType.GAME_SPECIFIC_SECRET_VALUE, statistics).Contains(m_ReceiverGuid);
                case SecretMissionTypes.GET_MOST_COINS:
                    return PlayerStatistics.GetPlayersWithExtremeValue(PlayerStatisticsType.COINS_COLLECTED_COUNT, statistics).Contains(m_ReceiverGuid);
                case SecretMissionTypes.MAKE_OTHER_NOT_WIN:
                    return !winners.Contains(m_TargetGuid);
                case SecretMissionTypes.MAKE_OTHER_WIN:
                    return winners.Contains(m_TargetGuid);
                default:
                    return false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The mission's game is over: it is judged once, and an accomplished mission gives the
        /// receiver its crowns (counted in the game's results).
        /// </summary>
        private void OnGameplayEnterResult(GameplayEnterResultEvent e)
        {
            ServerSceneContext context = SceneLoader.Instance.ActiveServerContext;
            if (!HasMission || context == null || context.LevelName != m_LevelName)
            {
                return;
            }

            List<PlayerData> players = MyNetworkManager.Instance.GetIngamePlayers();
            PlayerData receiver = players.FirstOrDefault(p => p.Guid == m_ReceiverGuid);
            bool accomplished = IsAccomplished(players);
            if (accomplished)
            {
                receiver.CrownsCount += m_CrownsReward;
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_SECRETWINNER_FANFARE);
            }

            D.CoreLog("SecretMissionManager: " + m_ReceiverGuid + "'s secret mission " + m_MissionType + " in " + m_LevelName + " "
                + (accomplished ? "accomplished, " + m_CrownsReward + " crown(s)" : "failed"));
            ClearMission();
        }

        private void OnRestartFullGame(RestartFullGameEvent e)
        {
            ClearMission();
        }

        #endregion
    }
}
