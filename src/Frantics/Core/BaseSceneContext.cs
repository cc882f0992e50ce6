using UnityEngine;
using Frantics.Wrapper;

namespace Frantics.Core
{
    public class BaseSceneContext : GalvoNor.BaseGameObject
    {
        /// <summary>
        /// The name of the scene/level.
        /// </summary>
        public virtual string LevelName
        {
            get { return "Alex is the best!"; }
        }

        /// <summary>
        /// The id of the minigame/level
        /// </summary>
        private byte m_LevelId = byte.MaxValue;
        public byte LevelId
        {
            get
            {
                // byte.MaxValue means not yet looked up, so a real index of 255 would be looked up
                // on every read.
                if (this.m_LevelId == byte.MaxValue)
                {
                    this.m_LevelId = EnabledGames.Instance.GetMinigameIndex(this.LevelName);
                }

                return m_LevelId;
            }
        }

        /// <summary>
        /// The GameRules for the minigame
        /// </summary> 
        private GameRules m_GameRules;
        public GameRules GameRules
        {
            get
            {
                // The rules are cached on first read; later changes to the minigame data are not
                // seen.
                if (this.m_GameRules == null)
                {
                    this.m_GameRules = EnabledGames.Instance.GetMinigame(this.LevelName).gameRules;
                }

                return m_GameRules;
            }
        }

        /// <summary>
        ///  Access it's a MiniGame   -   This is the MiniGame data configuration in the Lobby
        /// </summary>
        private MiniGame m_MiniGame;
        public MiniGame MiniGame
        {
            get
            {
                // Not cached, so each read looks the minigame up again.
                return     EnabledGames.Instance.GetMinigame(this.LevelName);
            }
        }

        /// <summary>
        /// The level networking component
        /// </summary>
        private LevelNetworking m_LevelNetworking = null;
        public LevelNetworking LevelNetworking
        {
            get
            {
                if (this.m_LevelNetworking == null)
                {
                    // The lookup is retried on every read until a component is found.
                    this.m_LevelNetworking = this.GetComponentInChildren<LevelNetworking>();
                }
                return m_LevelNetworking;
            }
        }
    }
}
