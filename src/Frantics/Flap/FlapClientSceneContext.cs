/*
 * Names the level "Flap" and exposes GameRules cast to FlapRules, cached after the first non-null
 * result.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Flap
{
	public class FlapClientSceneContext : ClientSceneContext
	{
		private FlapRules m_FlapRules;

		public override string LevelName
		{
			get { return "Flap"; }
		}

		public FlapRules FlapRules
		{
			get
			{
				if(m_FlapRules == null)
				{
					m_FlapRules = (FlapRules)GameRules;
				}
				return m_FlapRules;
			}
		}
	}
}
