using System;

namespace Frantics.Core
{
    /// <summary>
    /// The secret missions that the fox hands a player during the Secret intermezzo, for the next
    /// game. The types are enabled per game selection (GameSelection.SecretAvailableMissions) and
    /// described in SecretRules (Missions, GameSpecificMissions); the client state carries the
    /// chosen type as its int value.
    /// </summary>
    public class SecretMissionManager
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
    }
}
