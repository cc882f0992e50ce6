/*
 * Declares two score events. One carries a points addition with an OverridePoints flag and a round
 * number that defaults to -1; the other reports a player's current points total.
 */
using GalvoNor;
using UnityEngine;
using Frantics;

namespace Frantics
{
	public class OnPlayerGainedPointsEvent : KNBaseEvent
	{
        public int PlayerIndex;
        public int Addition;
        public bool OverridePoints;
        public int RoundNumber = -1;
	}

    public class OnPlayerPointsChangedEvent : KNBaseEvent
    {
        public int PlayerIndex;
        public int Points;
    }
}
