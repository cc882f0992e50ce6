/*
 * Event carrying the players present in a level together with a list of their indices.
 */
using System.Collections.Generic;
using GalvoNor;
using Frantics.Core;

namespace Frantics
{
    public class OnPlayersInLevelReadyEvent : KNBaseEvent
    {
        public List<PlayerData> Players;
        public List<int> PlayerIndices;
        public OnPlayersInLevelReadyEvent(List<PlayerData> players)
        {
            Players = players;
            // Indices run from 0 to Count-1 in list order, so three players give 0, 1, 2. A null
            // list throws on Count.
            List<int> indices = new List<int>();
            for (int i = 0; i < players.Count; i++)
            {
                indices.Add(i);
            }
            PlayerIndices = indices;
        }
    }
}
