/*
 * Counts the parts received from each enemy and reports the enemy with the largest total.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Core
{
    public class RaceStatistics
    {
        private Dictionary<string, int> m_EnemyPartsReceived = new Dictionary<string, int>();

        public RaceStatistics() { }

        public void AddEnemyValue(string enemy, int addition)
        {
            // The enemy must not be null, since a dictionary key can't be null.
            if (!m_EnemyPartsReceived.ContainsKey(enemy))
                m_EnemyPartsReceived[enemy] = 0;
            m_EnemyPartsReceived[enemy] += addition;
        }

        public string GetBiggestEnemy()
        {
            if (m_EnemyPartsReceived.Count == 0) return null;
            // Ties are broken by the dictionary's enumeration order. With no entries, the result
            // is null.
            return m_EnemyPartsReceived.OrderByDescending(kv => kv.Value).First().Key;
        }
    }
}
