/*
 * Accumulates one player's numeric stats by type, plus per-opponent totals of enemy and sabotage
 * values. Static queries pick the player guids that match a value across a list of these objects.
 * Missing stats read as 0 through ValueOf, so a stat never added acts as 0 in every query. Float
 * matches use Mathf.Approximately, so near-equal values count as equal. Init gives each instance
 * its guid and empties all three dictionaries.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Core
{
    public class PlayerStatistics
    {
        private Dictionary<string, float> m_EnemyValuesPerPlayer = new Dictionary<string, float>();
        private Dictionary<string, float> m_SabotageReceivedValuesPerPlayer = new Dictionary<string, float>();
        private Dictionary<PlayerStatisticsType, float> m_Values = new Dictionary<PlayerStatisticsType, float>();
        private string m_PlayerGuid;

        public PlayerStatistics() { }

        public void Init(string playerGuid)
        {
            m_PlayerGuid = playerGuid;
            m_EnemyValuesPerPlayer = new Dictionary<string, float>();
            m_SabotageReceivedValuesPerPlayer = new Dictionary<string, float>();
            m_Values = new Dictionary<PlayerStatisticsType, float>();
        }

        private float ValueOf(PlayerStatisticsType stat)
        {
            // An absent stat reads as 0 rather than throwing, and AddToStat relies on this to
            // start a new stat from 0.
            if (!m_Values.ContainsKey(stat)) return 0;
            return m_Values[stat];
        }

        public void AddEnemyValue(string enemy, float addition)
        {
            if (m_EnemyValuesPerPlayer == null) return;
            // Null or empty names are ignored, so no unnamed opponent is ever counted.
            if (string.IsNullOrEmpty(enemy)) return;
            if (!m_EnemyValuesPerPlayer.ContainsKey(enemy))
                m_EnemyValuesPerPlayer[enemy] = 0;
            m_EnemyValuesPerPlayer[enemy] += addition;
        }

        public void AddSabotageValue(string enemy, float addition)
        {
            if (m_SabotageReceivedValuesPerPlayer == null) return;
            if (string.IsNullOrEmpty(enemy)) return;
            if (!m_SabotageReceivedValuesPerPlayer.ContainsKey(enemy))
                m_SabotageReceivedValuesPerPlayer[enemy] = 0;
            m_SabotageReceivedValuesPerPlayer[enemy] += addition;
        }

        public void CleanEnemyValue()
        {
            m_EnemyValuesPerPlayer.Clear();
            m_SabotageReceivedValuesPerPlayer.Clear();
        }

        public void AddToStat(PlayerStatisticsType stat, float addition)
        {
            m_Values[stat] = ValueOf(stat) + addition;
        }

        public string GetBiggestEnemy()
        {
            if (m_EnemyValuesPerPlayer.Count == 0) return null;
            // Ties are broken by the dictionary's enumeration order. An empty dictionary yields
            // null.
            return m_EnemyValuesPerPlayer.OrderByDescending(kv => kv.Value).First().Key;
        }

        public string GetMostSabotagedByEnemy()
        {
            if (m_SabotageReceivedValuesPerPlayer.Count == 0) return null;
            return m_SabotageReceivedValuesPerPlayer.OrderByDescending(kv => kv.Value).First().Key;
        }

        public static List<string> GetPlayersWithExactValue(PlayerStatisticsType stat, List<PlayerStatistics> players, float value)
        {
            return players.Where(s => Mathf.Approximately(s.ValueOf(stat), value)).Select(s => s.m_PlayerGuid).ToList();
        }

        public static List<string> GetPlayersWithExactValueOrMore(PlayerStatisticsType stat, List<PlayerStatistics> players, float value)
        {
            // Approximate equality is checked first, so a value just under the threshold still
            // counts. For example, 2.9999999 passes against 3.
            return players.Where(s => Mathf.Approximately(s.ValueOf(stat), value) || s.ValueOf(stat) > value).Select(s => s.m_PlayerGuid).ToList();
        }

        public static List<string> GetPlayersWithInferiorValue(PlayerStatisticsType stat, List<PlayerStatistics> players)
        {
            // Min throws on an empty list. A player who never got this stat counts as 0, so that
            // player is the minimum whenever the others are positive.
            float min = players.Min(s => s.ValueOf(stat));
            return players.Where(s => Mathf.Approximately(s.ValueOf(stat), min)).Select(s => s.m_PlayerGuid).ToList();
        }

        public static List<string> GetPlayersWithExtremeValue(PlayerStatisticsType stat, List<PlayerStatistics> players)
        {
            float max = players.Max(s => s.ValueOf(stat));
            // An exact maximum of 0 yields no players. For example, values 0,0,0 return an empty
            // list, while 2,5,5 return the two guids holding 5.
            if (max == 0) return new List<string>();
            return players.Where(s => Mathf.Approximately(s.ValueOf(stat), max)).Select(s => s.m_PlayerGuid).ToList();
        }
    }
}
