/*
 * Keeps one RaceStatistics entry per player, indexed by player ID. Each entry records values that
 * other players, named by a GUID string, add to that player. It can be asked which of them is that
 * player's biggest enemy.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace Frantics.PlayerComponents
{
    public class RaceStatisticsTracker : MonoBehaviour
    {
        [SerializeField]
        private RaceStatistics[] m_Statistics;
        
        private bool m_IsInitialized;

        public void Init(int playerAmount)
        {
            // Builds the array only once; a zero count leaves it uninitialised, so a later call
            // can still build it.
            if (m_IsInitialized || playerAmount == 0)
                return;
            
            m_Statistics = new RaceStatistics[playerAmount];
            for(int i = 0; i < playerAmount; i++)
            {
                m_Statistics[i] = new RaceStatistics();
            }

            m_IsInitialized = true;
        }

        public void AddToStat(int recevievedPlayerID, string giftingPlayerGuid, int addition)
        {
            // The ID indexes the array directly, so it must be below the count passed to Init.
            m_Statistics[recevievedPlayerID].AddEnemyValue(giftingPlayerGuid, addition);
        }

        public string GetBiggestEnemy(int playerID)
        {
            return m_Statistics[playerID].GetBiggestEnemy();
        }
    }

    /// <summary>
    /// Event carrying the player that died.
    /// </summary>
    public class OnPlayerDeadEvent : GalvoNor.KNBaseEvent
    {
        public ServerPlayer Player;
    }
}
