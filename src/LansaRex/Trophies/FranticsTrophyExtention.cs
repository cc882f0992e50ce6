/*
 * Unlocks a trophy through TrophyManager.Instance only in builds using PS4 trophies, and only when
 * GetPlayers(true, true) returns at least one player not controlled by AI.
 */
using System.Linq;
using Frantics.Core;
using LansaRex.Build;

namespace LansaRex.Trophies
{
	public static class FranticsTrophyExtention
	{
		public static void UnlockFranticsTrophy(this TrophyManager manager, TrophiesType trophyId)
		{
			if (!RuntimeBuildSettings.RuntimeInstance.UsesPS4Trophies)
			{
				return;
			}

			if (MyNetworkManager.Instance.GetPlayers(true, true).Any(p => !p.IsControlledByAI))
			{
				TrophyManager.Instance.UnlockTrophy(trophyId);	
			}
		}
	}
}
