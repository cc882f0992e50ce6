// Stand-in for the console's trophy service (LansaRex.PS4): there is no console account to award trophies to, so each
// unlock is recorded in order (once per trophy) and can be read back.
using System.Collections.Generic;

namespace LansaRex.PS4
{
    public static class PS4TrophyService
    {
        private static readonly List<int> s_Unlocked = new List<int>();

        /// <summary>The ids unlocked since the start, in the order they were unlocked.</summary>
        public static IReadOnlyList<int> Unlocked
        {
            get { return s_Unlocked; }
        }

        public static bool IsUnlocked(int trophyId)
        {
            return s_Unlocked.Contains(trophyId);
        }

        /// <summary>Awards a trophy; returns false when it was already awarded.</summary>
        public static bool Unlock(int trophyId)
        {
            if (s_Unlocked.Contains(trophyId))
            {
                return false;
            }
            s_Unlocked.Add(trophyId);
            return true;
        }
    }
}
