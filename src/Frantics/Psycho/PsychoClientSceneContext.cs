/*
 * Client context for the Psycho level: it names the level and exposes the base rules and
 * networking cast to their Psycho types, caching each cast on first read.
 */
using Frantics.Core;

namespace Frantics.Psycho
{
	public class PsychoClientSceneContext : ClientSceneContext
	{
		private PsychoRules m_PsychoRules;
		private PsychoNetworking m_PsychoNetworking;

		public override string LevelName
		{
			get { return "Psycho"; }
		}

		public PsychoRules PsychoRules
		{
			get
			{
				// A null GameRules leaves the field null, so the cast runs again on the next read.
				if (m_PsychoRules == null)
				{
					m_PsychoRules = (PsychoRules)GameRules;
				}
				return m_PsychoRules;
			}
		}

		public PsychoNetworking Networking
		{
			get
			{
				if (m_PsychoNetworking == null)
				{
					m_PsychoNetworking = (PsychoNetworking)LevelNetworking;
				}
				return m_PsychoNetworking;
			}
		}
	}
}
