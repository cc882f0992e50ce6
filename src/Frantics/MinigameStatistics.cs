/*
 * Holds a minigame's name and its winners, a list that starts empty.
 */
using System.Collections.Generic;

namespace Frantics
{
    public class MinigameStatistics
    {
        public string MinigameName;
        public List<string> Winners = new List<string>();
    }
}
