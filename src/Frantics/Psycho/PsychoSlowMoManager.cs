/*
 * Listens for EnterSlowMo events from Awake onward; each event starts a slow motion using
 * SlowMoFactor and SlowMoDuration from PsychoRules.Instance and increments a counter of started
 * slow motions.
 */
namespace Frantics.Psycho
{
	using GalvoNor;
	using Core;
	using UnityEngine;

	public class PsychoSlowMoManager : BaseGameObject
	{
		public class EnterSlowMo : KNBaseEvent { }

		public class ExitSlowMo : KNBaseEvent { }

		private int m_SlowMoCount;

		protected override void Awake()
		{
			base.Awake();

			KNEvents.Instance.AddListener<EnterSlowMo>(OnEnterSlowMo);
		}

		protected override void Start()
		{
			base.Start();
		}

		void OnEnterSlowMo(EnterSlowMo e)
		{
			TimeManager.Instance.StartSlowMo(PsychoRules.Instance.SlowMoFactor, PsychoRules.Instance.SlowMoDuration);
			m_SlowMoCount++;
		}
	}
}
