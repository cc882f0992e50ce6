/*
 * Casts every managed AI to FlapAI and forces the same stress on each.
 */
using GalvoNor.AI;
using UnityEngine;

namespace Frantics.Flap
{
	public class FlapAIManager : AIManager
	{
		public void SetAllStressLevelAI(float stress)
		{
			for (int i = 0; i < AIs.Count; i++ )
			{
				((FlapAI)AIs[i]).ForceStress(stress);
			}
		}
	}
}
